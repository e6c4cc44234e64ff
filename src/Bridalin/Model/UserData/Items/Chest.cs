/*
 * Describes chests and their weighted loot: Chest holds a chest's settings and drop table, and
 * UserChest holds one user's copy with the opens and per-drop weights left. UserChest draws drops
 * by weight from its working list, lowers the drawn drop's weight in both its copies, and refills
 * both from the chest's table once the weights sum to zero. GetDroppedDrops draws one drop per
 * slot, spends an opening and stores the chest through the model.
 */
using System.Collections.Generic;
namespace Bridalin.Model.UserData.Items
{
    /// <summary>
    /// One drop-table entry; as filled by Chests.parseDrops, Amount holds the JSON "count" and
    /// Count holds the "chance", which UseDrop treats as the remaining weight.
    /// </summary>
    public class Drop
    {
        public Drop(int id, int item_id, int amount, int count)
        {
            this.Id = id;
            this.ItemId = item_id;
            this.Amount = amount;
            this.Count = count;
        }

        /// <summary>
        /// Copy constructor, so UserChest can lower counts without changing the chest's own drop
        /// table.
        /// </summary>
        public Drop(Drop d)
        {
            this.Id = d.Id;
            this.ItemId = d.ItemId;
            this.Amount = d.Amount;
            this.Count = d.Count;
        }

        public int Id { get; set; }
        public int ItemId { get; set; }
        public int Amount { get; set; }
        public int Count { get; set; }
    }

    public class Chest
    {
        public Chest(int pId, string name, int slots, int opens, 
                        int price_2, int price_3, int price_4,
                        List<Drop> drops)
        {
            Id = pId;
            Name = name;
            Slots = slots;
            NumberOfOpenings = opens;
            Price_2 = price_2;
            Price_3 = price_3;
            Price_4 = price_4;
            dropTable = drops;
        }

        public int Id { get; set; }
        public string Name { get; set; }
        public int Slots { get; set; }
        public int NumberOfOpenings { get; set; }
        public int Price_2 { get; set; }
        public int Price_3 { get; set; }
        public int Price_4 { get; set; }

        public List<Drop> dropTable { get; set; }
    }

    public class UserChest
    {
        /// <summary>
        /// Any negative opens, including the default -1, starts with the chest definition's
        /// NumberOfOpenings.
        /// </summary>
        public UserChest(Chest chest, int id, int count, int opens = -1)
        {
            Id = id;
            this.Chest = chest;
            this.Count = count;
            this.Opens = opens;

            if (opens < 0)
            {
                this.Opens = chest.NumberOfOpenings;
            }

            // Two separate copies: dropsList is what dropsToJson saves, drops is the list UseDrop
            // draws from.
            dropsList = copyList(chest.dropTable);
            drops = copyList(dropsList);
        }

        public int Id { get; set; }
        public Chest Chest { get; set; }
        public int Count { get; set; }

        public int Opens { get; set; }

        public List<Drop> dropsList { get; set; }

        public List<Drop> drops { get; set; }

        public List<Drop> copyList(List<Drop> list)
        {
            List<Drop> retList = new List<Drop>();

            foreach (var item in list)
                retList.Add(new Drop(item));

            return retList;
        }

        public Drop UseDrop()
        {
            float count = 0;
            foreach (var d in this.drops)
            {
                if (d == null)
                    UnityEngine.Debug.Log("drop is null");
                else
                    UnityEngine.Debug.Log("Drop: "+d.Id + " "+ d.Count + " "+ d.ItemId);
                count += d.Count;
            }

            if (count == 0)
            {
                this.dropsList = this.copyList(this.Chest.dropTable);
                this.drops = this.copyList(this.Chest.dropTable);
                foreach (var d in this.drops) count += d.Count;
            }
            
            // Weighted pick: with weights 3 and 1 the total is 4, an idx of 2.5 falls in [0,3) and
            // picks the first drop, 3.2 falls in [3,4) and picks the second. The clamp pulls an
            // idx equal to the total, which Unity's float Range can return, below it.
            float idx = UnityEngine.Random.Range(0, count);
            if (idx >= count) idx = count - 1;
            
            float range = 0.0f;
            Drop drop = null;
            
            for (int i = 0; i < this.drops.Count; i++)
            {
                if (range <= idx && idx < (range + this.drops[i].Count))
                {
                    drop = this.drops[i];
                    break;
                }
                
                range += this.drops[i].Count;
            }
            this.dropsList.Find(x => x.Id == drop.Id).Count--;
            this.drops.Find(x => x.Id == drop.Id).Count--;

            if (drop != null && this.drops.Count <= 0)
                this.drops.Remove(drop);

            if (this.dropsList.Find(x => x.Id == drop.Id).Count <= 0)
                this.dropsList.Remove(drop);

            return drop;
        }

        public List<Drop> GetDroppedDrops()
        {
            List<Drop> drops = new List<Drop>();

            // Returns the same Drop objects held in drops, so their Count already shows the draw.
            for (int i = 0; i < Chest.Slots; i++)
            {
                drops.Add(UseDrop());
            }

            Opens--;
            Model.Instance.WriteUserChest(this, true);

            return drops;
        }

        public string dropsToJson()
        {
            string json = "{\"drops\":[";

            foreach (var drop in dropsList)
            {
                json += "{\"drop_id\":" + drop.Id + ",";
                json += "\"count\":" + drop.Count + "},";
            }

            json = json.Substring(0, json.Length -1);
            json += "]}";

            return json;
        }

        /// <summary>
        /// Parses the character at index 3 of the chest name as a digit; a shorter name or a
        /// non-digit throws.
        /// </summary>
        public int GetChestType()
        {
            return int.Parse(this.Chest.Name[3].ToString());
        }
    }
}
