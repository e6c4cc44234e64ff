using Item = Bag.Item;

namespace Bridalin.Model.GameData
{
    /// <summary>
    /// One offer of the booster shop: count boosts of a type for a price in cracks or diamonds.
    /// </summary>
    public class Product
    {
        public enum PriceType { Cracks, Diamonds }

        public Item.ItemType type;
        public int count;
        public int price;
        public PriceType priceType;

        public Product(Item.ItemType type, int count, int price, PriceType priceType)
        {
            this.type = type;
            this.count = count;
            this.price = price;
            this.priceType = priceType;
        }
    }
}
