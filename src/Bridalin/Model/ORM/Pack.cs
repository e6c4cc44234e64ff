/*
 * A row of the packs reply; InitUser loads a pack's levels only when Bought is true.
 */
using Bridalin.Model;
using Bridalin.Model.UserData.Levels;
using Bridalin.Model.UserData.Items;
using System.Xml.Serialization;

namespace Bridalin.Model.ORM
{
    public class Pack
	{


		public Pack ()
		{
		}
        public int Id { get; set;}
        public bool Bought { get; set; }
    }
}
