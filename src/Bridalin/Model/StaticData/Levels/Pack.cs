/*
 * A static pack definition built from a parsed JSON object. Parse reads Id, Locked, Pos and a
 * Levels list whose elements are objects mapping level ids to level data, and stores one Level per
 * id. GetLevel looks a level up by that id and returns null when it is absent, and LevelCount
 * reports how many ids were stored.
 */
using Bridalin.Model.StaticData.Items;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Bridalin.Model.StaticData.Levels
{
    public class Pack
    {
        private Dictionary<int, Level> Levels;

        public Pack(object pPackData)
        {
            Levels = new Dictionary<int, Level>();
            Locked = false;
            Dictionary<string, object> pack = pPackData as Dictionary<string, object>;
            // A null or non-dictionary argument reaches Parse as null and throws on the first key
            // lookup.
            Parse(pack);
        }


        public int Id { get; private set; }
        public bool Locked { get; private set; }
        public int Position { get; set; }
        public int LevelCount  { get { return Levels.Count; } }

        public Level GetLevel(int pId) {
            if (Levels.ContainsKey(pId))
            {
                return Levels[pId];
            }
            return null;
        }

        private void Parse(Dictionary<string, object> pData) {
            Id = System.Convert.ToInt32(pData["Id"]);
            Locked = System.Convert.ToBoolean(pData["Locked"]);
            Position = System.Convert.ToInt32(pData["Pos"]);
            List<object> LJsonLevels = pData["Levels"] as List<object>;
            foreach (object LJsonLevel in LJsonLevels)
            {
                IDictionary pLJsonLevels = LJsonLevel as IDictionary;
                // One list element may hold several id keys, and each key becomes its own level; a
                // repeated id anywhere in the list throws from Add.
                foreach (object id in pLJsonLevels.Keys)
                {
                    int pId = System.Convert.ToInt32(id);
                    Levels.Add(pId, new Level(pLJsonLevels[id]));

                }

            }
        }
    }
}
