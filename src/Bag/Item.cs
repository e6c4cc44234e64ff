namespace Bag
{
    public class Item
    {
        /// <summary>
        /// The boosts, with the ids of Inventory.Boosts.
        /// </summary>
        public enum ItemType
        {
            Undo = 10,
            Shuffle,
            ReverseSnake,
            ClearClouds,
            Change
        }
    }
}
