/*
 * One level's bonus: the level number from n_lvl and its chest ids, filled by Model.ParseBonuses.
 */
using Bridalin.Model;
using Bridalin.Model.UserData.Levels;
using Bridalin.Model.UserData.Items;
using System.Xml.Serialization;



namespace Bridalin.Model.ORM
{
    public class Bonus
    {
        public Bonus()
        {
        }
        public int LevelId { get; set; }
        public int[] ChestIds { get; set; }
    }
}
