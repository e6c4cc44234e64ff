/*
 * Tracks the user's stats and boosts as Items keyed by id, where the Stats and Boosts enum values
 * are those ids. ItemCount gives -1 for an id never stored, unlike a stored zero. Items whose
 * static definition has a RestoreTime refill over time: Time holds when the refill timer started
 * and 0 means none, UseItem and AddItem start or clear it, and RestoreTimedItem turns elapsed time
 * into added count. Each change raises CountChanged and is written through the model; Fill must
 * supply the dictionary first.
 */
using System;
using System.Collections.Generic;

using Bridalin.Model.UserData.Items;
using Bridalin.Utils;

namespace Bridalin.Model.UserData.Items
{
    public class Inventory
    {
        public enum Stats
        {
            Lives = 1,
            Money = 2,
            Points = 3,
            Cristals = 4,
            Crowns = 5,
            Chests = 6
        }
        public enum Boosts
        {
            Undo = 10,
            Shuffle = 11,
            ReverseSnake = 12,
            ClearClouds = 13,
            ChangeElements = 14
        }

        public const int mLives = 5;
        public const int mPoints = 0;
        public const int mMoney = 10;
        public const int mCristals = 20;
        public const int mChests = 2;
        public const int mCrowns = 0;

        public const int maxLives = 5;

        public const int NeverHad = -1;

        public Inventory() { }

        public Dictionary<int, Item> Items { get; set; }
        
        public int ItemCount(int pId)
        {
            if (!Items.ContainsKey(pId))
                return NeverHad;
            return Items[pId].Count;
        }

        public int ItemCount(Stats pId)
        {
            return ItemCount((int)pId);
        }

        public int ItemCount(Boosts pId)
        {
            return ItemCount((int)pId);
        }

        public int BoostCount(Boosts pBoostsId)
        {
            int count = ItemCount(pBoostsId);
            // Turns the -1 never-had marker into 0.
            return count > 0 ? count : 0;
        }

        public long ItemTime(int pId)
        {
            // Returns -1 for an id never stored; a stored item with count 0 still returns its
            // Time.
            if (ItemCount(pId) < 0)
            {
                return -1;
            }
            return Items[pId].Time;
        }

        public long ItemTime(Stats pId)
        {
            return ItemTime((int)pId);
        }

        public long ItemTime(Boosts pId)
        {
            return ItemTime((int)pId);
        }

        public event Action<int> CountChanged;

        public void Fill(Dictionary<int, Item> pItems)
        {
            // The dictionary is kept by reference. A missing Lives entry marks a new user, who
            // gets 5 lives, 10 money, 20 cristals, 2 chests and 0 points and crowns, each written
            // as a new item.
            Items = pItems;

            //first time initialization
            if (ItemCount(Stats.Lives) == NeverHad)
            {
                AddItem(Stats.Lives, mLives);
                AddItem(Stats.Points, mPoints);
                AddItem(Stats.Money, mMoney);
                AddItem(Stats.Crowns, mCrowns);
                AddItem(Stats.Cristals, mCristals);
                AddItem(Stats.Chests, mChests);
                Model.Instance.WriteSettings(Model.Instance.User.Settings);
            }
        }
        public void UpdateTimedItems()
        {
            // A pending life loss is applied before the restore loop. RestoreTimedItem only adds
            // to ids already present, so Items gains no keys while it is enumerated.
            if (Model.Instance.User.Other.ShouldRemoveLife)
            {
                UseItem(Stats.Lives);
            }
            foreach (KeyValuePair<int, Item> item in Items)
            {
                RestoreTimedItem(item.Value.Id);
            }
        }

        public bool UseItem(int pId)
        {
            // Returns false without changes for a count below 1, which includes never-had ids
            // (-1).
            int c = ItemCount(pId);
            if(c < 1)
            {
                return false;
            }
            Items[pId].Count--;
            // Only an idle timer is started, so a refill already counting keeps its start time.
            if (Items[pId].Time == 0)
            {
                StaticData.Items.Item it = Model.Instance.StaticData.GetItem(pId);
                if (it != null)
                {
                    if (it.RestoreTime > 0 && Items[pId].Count < it.MaxCount)
                    {
                        Items[pId].Time = UnixTime.Timestamp(System.DateTime.Now);
                    }
                }
            }
            if (null != CountChanged)
            {
                CountChanged(pId);
            }
            WriteItem(Items[pId]);
            return true;
        }

        public bool UseItem(Stats pId)
        {
            return UseItem((int)pId);
        }

        public bool UseItem(Boosts pId)
        {
            return UseItem((int)pId);
        }

        public void RestoreTimedItem(Stats pId)
        {
            RestoreTimedItem((int)pId);
        }

        public void RestoreTimedItem(Boosts pId)
        {
            RestoreTimedItem((int)pId);
        }

        public void AddItem(int pId, int pCount)
        {
            Item item;
            bool update;
            // New ids are clamped to a count of 0 and written with update false; existing ids take
            // pCount as a delta, may go down, and are floored at 0.
            if (!Items.ContainsKey(pId))
            {
                update = false;
                //new item
                if (pCount < 0)
                {
                    pCount = 0;
                }
                item = new Item(pId, pCount);
                Items.Add(pId, item);
            }
            else
            {
                update = true;
                //update existing
                item = Items[pId];
                item.Count += pCount;
                if (item.Count < 0)
                {
                    item.Count = 0;
                }
            }

            StaticData.Items.Item it = Model.Instance.StaticData.GetItem(pId);
            if (it != null)
            {
                // For refilling items, any add that leaves the count below MaxCount restarts the
                // timer at now, and reaching MaxCount clears it to 0.
                if (it.RestoreTime > 0)
                {
                    if (item.Count < it.MaxCount)
                    {
                        item.Time = UnixTime.Timestamp(System.DateTime.Now);
                    }
                    else if (item.Count >= it.MaxCount && Items[pId].Time != 0)
                    {
                        item.Time = 0;
                    }
                }
            }
            if (null != CountChanged)
            {
                CountChanged(pId);
            }
            UnityEngine.Debug.Log(Items[pId] + update.ToString() + " ");
            WriteItem(Items[pId], update);
        }

        public void AddItem(Stats pId, int pCount)
        {
            AddItem((int)pId, pCount);
        }

        public void AddItem(Boosts pId, int pCount)
        {
            AddItem((int)pId, pCount);
        }

        public void RestoreTimedItem(int pId)
        {
            // Throws for an id the user does not have; does nothing unless a timer runs and the
            // count is under MaxCount.
            if (!Items.ContainsKey(pId))
            {
                throw new Exception("Can not restore item " + pId + " because user does not have it");
            }
            Item item = Items[pId];
            StaticData.Items.Item si = Model.Instance.StaticData.GetItem(item.Id);
            if (item.Time > 0)
            {
                if (item.Count < si.MaxCount)
                {
                    DateTime now = System.DateTime.Now;
                    long sec = UnixTime.Timestamp(now) - item.Time;
                    // Example: RestoreTime 600, Time 1000 and now 2300 give 1300 elapsed and 2
                    // refills; with Count 4 and MaxCount 5 this is capped to 1. AddItem then
                    // restarts Time at now, so the next refill counts from this call.
                    int newCount = (int)(sec / si.RestoreTime);
                    if (item.Count + newCount > si.MaxCount)
                    {
                        newCount = si.MaxCount - item.Count;
                    }
                    if (newCount > 0)
                    {
                        AddItem(item.Id, newCount);
                    }
                }
            }
        }

        private void WriteItem(Item pItem, bool pUpdate = true)
        {
            Model.Instance.WriteItem(pItem, pUpdate);
        }
    }
}
