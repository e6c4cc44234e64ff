using UnityEngine;
using UnityEngine.UI;

namespace Bag
{
    /// <summary>
    /// One prize of the prize screen: the item's picture and how many.
    /// </summary>
    public class PrizeItem : MonoBehaviour
    {
        public Image icon;
        public Text countText;

        public void Setup(int id, int count)
        {
            icon.overrideSprite = Resources.Load("Images/Items/" + id, typeof(Sprite)) as Sprite;
            countText.text = count.ToString();
        }
    }
}
