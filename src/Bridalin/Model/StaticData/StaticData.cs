/*
 * Holds game-wide reference data: item definitions loaded from a bundled JSON resource, and a
 * price list parsed from a JSON string the caller supplies. Parse must run before GetItem, and
 * ParsePrices before either GetPrice, because these collections stay null until then. The Packs
 * dictionary is created empty here and is not filled.
 */
using MiniJSON;
using System.Collections;
using System.Collections.Generic;

using Bridalin.Model.StaticData.Items;

using UnityEngine;
using Inventory = Bridalin.Model.UserData.Items.Inventory;

namespace Bridalin.Model.StaticData
{
	public class StaticData
	{
		public StaticData() { }

		public Dictionary<int, Item> Items { get; private set; }
		public Dictionary<int, Pack> Packs { get; private set; }
        public List<Price> Prices { get; private set; }

        public void Parse()
		{
			Packs = new Dictionary<int, Pack>();
			Items = new Dictionary<int, Item>();

			ParseItems();
		}

        /// <summary>
        /// Expects an object whose "prices" array holds objects with id, name, cracks, diamonds and
        /// give_cracks; a missing key throws, and each call replaces the whole list.
        /// </summary>
        public void ParsePrices(string str)
        {
            Prices = new List<Price>();
            
            Dictionary<string, object > des = Json.Deserialize(str) as Dictionary<string, object>;
            List<object> prices = des["prices"] as List<object>;

            foreach (object p in prices)
            {
                Dictionary<string, object> tmp = p as Dictionary<string, object>;
                Price price = new Price();

                // Values go through ToString and int.Parse, so a whole number becomes an int
                // whatever numeric type the parser returned; a fractional value makes int.Parse
                // throw.
                price.id = int.Parse(tmp["id"].ToString());
                price.Name = tmp["name"].ToString();
                price.cracks = int.Parse(tmp["cracks"].ToString());
                price.diamonds = int.Parse(tmp["diamonds"].ToString());
                price.give_cracks = int.Parse(tmp["give_cracks"].ToString());
                Prices.Add(price);
            }
        }

		private void ParseItems()
		{
			TextAsset ta = (TextAsset)Resources.Load("StaticData/items", typeof(TextAsset));
			// The resource must be a JSON array; each element goes to Item's constructor, and a
			// repeated Id makes Items.Add throw.
			IList itemsList = (IList)Json.Deserialize(ta.text);

			foreach (object item in itemsList)
			{
				if (Items == null)
				{
					Items = new Dictionary<int, Item>();
				}
				Item i = new Item(item);
				Items.Add(i.Id, i);
			}
		}

        public Item GetItem(int pItemId)
        {
            if (Items.ContainsKey(pItemId))
                return Items[pItemId];
            return null;
        }

        public Price GetPrice(Inventory.Boosts boost)
        {
            int id = 0;
            // Maps the Boosts values 10 to 14 onto price ids 1 to 5, e.g. Shuffle (11) gives price
            // id 2; any other value keeps id 0, and Find then returns null unless a price has id
            // 0.
            switch (boost)
            {
                case Inventory.Boosts.Undo:
                    id = 1;
                    break;
                    
                case Inventory.Boosts.Shuffle:
                    id = 2;
                    break;
                    
                case Inventory.Boosts.ReverseSnake:
                    id = 3;
                    break;
                    
                case Inventory.Boosts.ClearClouds:
                    id = 4;
                    break;
                    
                case Inventory.Boosts.ChangeElements:
                    id = 5;
                    break;
            }
            
            return Prices.Find(x => x.id == id);
        }

        public Price GetPrice(int id)
        {
            return Prices.Find(x => x.id == id);
        }
    }
}
