/*
 * Parses chest definitions from a JSON string into a dictionary keyed by chest id, turning each
 * chest's drops array into Drop objects. GetChest looks a chest up by that id and throws
 * KeyNotFoundException for an unknown one.
 */
using System.Collections.Generic;

using MiniJSON;

namespace Bridalin.Model.UserData.Items
{
    public class Chests
    {
        public Dictionary<int, Chest> chests = new Dictionary<int, Chest>();

        public Chests() {}

        public Chest GetChest(int id)
        {
            return chests[id];
        }

        public void ParseChests(string jStr)
        {
            Dictionary<string, object> des = Json.Deserialize(jStr) as Dictionary<string, object>;
            // Input that is not a JSON object is ignored and leaves the dictionary unchanged; a
            // chest id seen twice, in this call or an earlier one, makes Add throw.
            if (des == null)
                return;
            
            List<object> chestList = des["chests"] as List<object>;
            foreach (Dictionary<string, object> item in chestList)
            {
                Chest chest = new Chest(int.Parse(item["id"].ToString()), 
                        item["name"].ToString(),
                        int.Parse(item["slots"].ToString()), 
                        int.Parse(item["n_openings"].ToString()), 
                        int.Parse(item["price_2"].ToString()), 
                        int.Parse(item["price_3"].ToString()), 
                        int.Parse(item["price_4"].ToString()), 
                        parseDrops(item["drops"] as List<object>));

                chests.Add(int.Parse(item["id"].ToString()), chest);
            }
        }

        private List<Drop> parseDrops(List<object> drops)
        {
            List<Drop> dropList = new List<Drop>();

            // Each element must be a JSON object, or the cast in the foreach throws
            // InvalidCastException.
            foreach (Dictionary<string, object> drop in drops)
            {
                dropList.Add(new Drop(
                    int.Parse(drop["id"].ToString()),
                    int.Parse(drop["item_id"].ToString()),
                    int.Parse(drop["count"].ToString()),
                    int.Parse(drop["chance"].ToString())
                ));
            }

            return dropList;
        }
    }
}
