/*
 * Shows the player's chests that still have openings as buttons under content, and opens a chest
 * when its button is clicked. Open draws the chest's drops, sends ids of the boost enum to the
 * backpack and all other ids to the inventory, then rebuilds the list and passes the drops to
 * Main's prize screen. Both paths share UserChests.chests, so a chest removed there is gone from
 * the next rebuild.
 */
using System.Collections.Generic;
using System.Linq;
using Bag;
using Bridalin.Model.UserData.Items;
using UnityEngine;
using UnityEngine.UI;
using Item = Bag.Item;

namespace Bridalin.Model.UserData.Chests
{
    /// <summary>
    /// The list of the player's chests in a level; opening one gives its drops and shows them.
    /// </summary>
    public class ChestController : MonoBehaviour
    {
        public GameObject chestBtnPfb;
        public Transform content;
        public Bagpack bagpack;

        public void SetupScroll()
        {
            // Clears the old buttons first, so each rebuild after an opening adds no duplicates.
            foreach (Transform t in content)
            {
                Destroy(t.gameObject);
            }
            foreach (UserChest chest in Model.Instance.User.UserChests.chests.Where(c => c.Opens > 0))
            {
                GameObject btn = Instantiate(chestBtnPfb);
                btn.transform.SetParent(content, false);
                btn.GetComponentInChildren<Text>().text = chest.Chest.Name + " (" + chest.Opens + ")";
                // Each loop pass captures its own chest, so each button opens its own chest.
                btn.GetComponent<Button>().onClick.AddListener(() => Open(chest));
            }
        }

        /// <summary>
        /// Draws the chest's drops: stats go into the inventory, boosts into the backpack. A chest
        /// with no openings left is removed.
        /// </summary>
        public void Open(UserChest chest)
        {
            SoundManager.Instance.PlaySound(SoundType.buy);
            List<KeyValuePair<int, int>> prizes = new List<KeyValuePair<int, int>>();
            foreach (Drop drop in chest.GetDroppedDrops())
            {
                // Boost ids go to the backpack; for example, id 11 becomes Shuffle.
                if (System.Enum.IsDefined(typeof(Item.ItemType), drop.ItemId))
                {
                    bagpack.PlaceItem((Item.ItemType)drop.ItemId, drop.Amount);
                }
                else
                {
                    Model.Instance.User.Inventory.AddItem(drop.ItemId, drop.Amount);
                }
                prizes.Add(new KeyValuePair<int, int>(drop.ItemId, drop.Amount));
            }
            // Checked after the draw, so a chest that used its last opening is removed.
            if (chest.Opens <= 0)
            {
                Model.Instance.User.UserChests.chests.Remove(chest);
            }
            SetupScroll();
            // Count only counts chests with openings left, so the panel hides once none are left.
            if (Model.Instance.User.UserChests.Count <= 0)
            {
                gameObject.SetActive(false);
            }
            Main.Instance.ShowPrizeScreen(prizes);
        }
    }
}
