/*
 * A static item definition read from a parsed JSON object with the keys id, tm, max and count.
 * Non-positive tm, max or count values are stored as -1, so both 0 and -5 become -1. A
 * non-dictionary argument leaves every property at 0.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Bridalin.Model.StaticData.Items
{
    public class Item
    {
        public Item(object pData)
        {
            Dictionary<string, object> item = pData as Dictionary<string, object>;
            if (item != null)
            {
                Id = System.Convert.ToInt32(item["id"]);
                RestoreTime = System.Convert.ToInt32(item["tm"]);
                RestoreTime = (RestoreTime > 0) ? RestoreTime : -1;
                MaxCount = System.Convert.ToInt32(item["max"]);
                MaxCount = (MaxCount > 0) ? MaxCount : -1;
                RestoreCount = System.Convert.ToInt32(item["count"]);
                RestoreCount = (RestoreCount > 0) ? RestoreCount : -1;
            }
        }

        public int Id { get; private set; }
        public int RestoreTime { get; private set; }
        public int MaxCount { get; private set; }
        public int RestoreCount { get; private set; }
    }
}
