/*
 * Bundles every part of one user's data and exposes a few values derived from the inventory and
 * static data.
 */
using Bridalin.Model.UserData.Levels;
using Bridalin.Model.UserData.Items;

namespace Bridalin.Model.UserData
{
    public class UserData
    {
        public UserData()
        {
            Inventory = new Items.Inventory();
            Backpack = new Items.Backpack();
            Chests = new Items.Chests();
            UserChests = new Items.UserChests();
            // Packs' constructor writes pack 1 through Model.Instance, so the model must exist
            // before a UserData is built.
            Packs = new Levels.Packs();
            Settings = new Settings();
            Other = new OtherData();
        }

        public Items.Inventory Inventory { get; private set; }
        public Items.Backpack Backpack { get; private set; }
        public Levels.Packs Packs { get; private set; }
        public Settings Settings { get; private set; }
        public OtherData Other { get; private set; }
        public Items.Chests Chests { get; private set; }
        public Items.UserChests UserChests { get; private set; }

        /// <summary>
        /// TotalScore and Lives read the inventory directly: they throw until Inventory.Fill
        /// supplies its dictionary, and a missing entry gives -1.
        /// </summary>
        public int TotalScore
        {
            get
            {
                return Inventory.ItemCount(Items.Inventory.Stats.Points);
            }
        }

        public int Lives
        {
            get
            {
                return Inventory.ItemCount(Items.Inventory.Stats.Lives);
            }
        }

        public int MaxLives
        {
            get
            {
                // Needs StaticData.Parse to have loaded the item with the Lives id; otherwise
                // GetItem returns null and this throws.
                return Model.Instance.StaticData.GetItem((int)Items.Inventory.Stats.Lives).MaxCount;
            }
        }
    }
}
