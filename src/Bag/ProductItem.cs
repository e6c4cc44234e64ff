using Bridalin.Model.GameData;
using UnityEngine;
using UnityEngine.UI;

namespace Bag
{
    /// <summary>
    /// One product of the booster shop; its button buys it through the shop.
    /// </summary>
    public class ProductItem : MonoBehaviour
    {
        public Image icon;
        public Text countText;
        public Text priceText;
        public Button button;

        public void Setup(int n, Product product)
        {
            icon.overrideSprite = Resources.Load("Images/Items/" + (int)product.type, typeof(Sprite)) as Sprite;
            countText.text = product.type + " x" + product.count;
            priceText.text = product.price.ToString();
            button.onClick.AddListener(() => FindObjectOfType<Shop>().BuyItem(n));
        }
    }
}
