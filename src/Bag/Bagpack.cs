using Bridalin.Model;
using UnityEngine;
using UnityEngine.UI;
using Slot = Bridalin.Model.UserData.Items.Item;

namespace Bag
{
    /// <summary>
    /// The backpack view of the shop: shows the slots of the player's backpack and places boosts
    /// in them.
    /// </summary>
    public class Bagpack : MonoBehaviour
    {
        public Text[] slotTexts;

        void Update()
        {
            var slots = Model.Instance.User.Backpack.slots;
            for (int i = 0; i < slotTexts.Length && i < slots.Count; i++)
            {
                slotTexts[i].text = slots[i].Id < 0 ? string.Empty : (Item.ItemType)slots[i].Id + " x" + slots[i].Count;
            }
        }

        /// <summary>
        /// Adds to the slot that holds this boost, else takes the first empty slot; false when
        /// neither is there.
        /// </summary>
        public bool PlaceItem(Item.ItemType type, int count)
        {
            var backpack = Model.Instance.User.Backpack;
            int slot = backpack.slots.FindIndex(s => s.Id == (int)type);
            if (slot < 0)
            {
                slot = backpack.slots.FindIndex(s => s.Id < 0);
            }
            if (slot < 0)
            {
                return false;
            }
            int held = backpack.slots[slot].Id < 0 ? 0 : backpack.slots[slot].Count;
            backpack.PlaceItem(new Slot((int)type, held + count), slot);
            return true;
        }
    }
}
