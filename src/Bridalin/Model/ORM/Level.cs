/*
 * A row of the levels reply as read by Model.InitUser; Id holds the combined id PackId * 1000 +
 * level number, e.g. 3007.
 */
using Bridalin.Model;
using Bridalin.Model.UserData.Levels;
using Bridalin.Model.UserData.Items;
using System.Xml.Serialization;

namespace Bridalin.Model.ORM
{
    public class Level
	{
        public Level ()
		{
		}
        public int Id { get; set; }
        public int PackId { get; set; }
        public int Score { get; set; }
        public int Stars { get; set; }
        public int Cur_Bonus { get; set; }
        public int N_Try { get; set; }

    }
}
