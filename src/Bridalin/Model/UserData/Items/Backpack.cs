/*
 * Keeps the user's backpack as an ordered list of slots, where an Item with Id -1 and Count 0
 * marks an empty slot. Each slot change is passed to Model.Instance.WriteSlot with its index, so
 * the stored copy follows the list.
 */
using System.Collections.Generic;

namespace Bridalin.Model.UserData.Items
{
    public class Backpack
    {
        public List<Item> slots;
        public bool neverHad;

        public Backpack(){ }

        public void Fill(List<Item> slots)
        {
            // The list is kept by reference, not copied; an empty list counts as a first run and
            // gets five empty slots.
            this.slots = slots;

            if (slots.Count <= 0)
            {
                neverHad = true;
                AddSlot();
                AddSlot();
                AddSlot();
                AddSlot();
                AddSlot();
            }
        }

        public void AddSlot()
        {
            slots.Add (new Item(-1,0));
            Model.Instance.WriteSlot(slots.Count-1, null, false);
        }

        public void PlaceItem(Item item, int slot)
        {
            slots[slot] = item;
            Model.Instance.WriteSlot(slot, item);
        }

        public void PlaceItem(int pId, int pCount, int slot)
        {
            PlaceItem(new Item(pId, pCount), slot);
        }

        public int GetItemCount(int boost)
        {
            int count = 0;

            foreach (var slot in slots)
            {
                if (slot.Id == boost)
                {
                    count += slot.Count;
                }
            }

            return count;
        }
        
        public void UseItem(int boost)
        {
            int i = -1;

            // Loops over a snapshot because PlaceItem assigns into slots, which would break an
            // enumerator over the list itself; every slot with a matching Id loses one, and a slot
            // that reaches zero is reset to the empty marker.
            foreach (var slot in slots.ToArray())
            {
                i++;
                if (slot.Id == boost)
                {
                    slot.Count--;
                    if (slot.Count <= 0)
                        Model.Instance.User.Backpack.PlaceItem
                                (-1, 0, i);
                    else
                        Model.Instance.WriteSlot(i, slot);
                }
            }
        }
    }
}
