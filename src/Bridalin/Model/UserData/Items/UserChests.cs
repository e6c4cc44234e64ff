using System.Collections.Generic;
using System.Linq;
using MiniJSON;

namespace Bridalin.Model.UserData.Items
{
    /// <summary>
    /// The chests the player holds. Count is the number of chests with openings left.
    /// </summary>
    public class UserChests
    {
        public List<UserChest> chests = new List<UserChest>();

        public int Count
        {
            get { return chests.Count(c => c.Opens > 0); }
        }

        /// <summary>
        /// Reads the player's chests; each names its chest by id in the user's catalogue, and its
        /// remaining drop counts come from the "drops" text that dropsToJson wrote.
        /// </summary>
        public void ParseChests(string jStr)
        {
            Dictionary<string, object> des = Json.Deserialize(jStr) as Dictionary<string, object>;
            if (des == null)
                return;

            chests = new List<UserChest>();
            foreach (Dictionary<string, object> item in (List<object>)des["userchests"])
            {
                Chest chest = Model.Instance.User.Chests.GetChest(int.Parse(item["chest_id"].ToString()));
                UserChest userChest = new UserChest(chest,
                    int.Parse(item["id"].ToString()),
                    int.Parse(item["count"].ToString()),
                    int.Parse(item["n_open"].ToString()));

                Dictionary<string, object> drops = Json.Deserialize(item["drops"] as string) as Dictionary<string, object>;
                if (drops != null)
                {
                    foreach (Dictionary<string, object> drop in (List<object>)drops["drops"])
                    {
                        int dropId = int.Parse(drop["drop_id"].ToString());
                        int count = int.Parse(drop["count"].ToString());
                        foreach (Drop d in userChest.dropsList.Concat(userChest.drops).Where(d => d.Id == dropId))
                        {
                            d.Count = count;
                        }
                    }
                }
                chests.Add(userChest);
            }
        }

        public void AddChest(int chestId)
        {
            UserChest chest = new UserChest(Model.Instance.User.Chests.GetChest(chestId), -1, 1);
            chests.Add(chest);
            Model.Instance.WriteUserChest(chest, false);
        }
    }
}
