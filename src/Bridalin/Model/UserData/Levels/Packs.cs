/*
 * Holds the user's packs by id. LoadPack merges packs read from storage without writing; WritePack
 * adds and writes a new pack whole, or merges each level through Pack.WriteLevel, which writes it.
 */
using System.Collections.Generic;
using System.Linq;

namespace Bridalin.Model.UserData.Levels
{
    public class Packs
    {
        public Packs()
        {
            // Starts with an empty pack 1 written through WritePack, so Model.Instance must be
            // available first.
            OwnedPacks = new Dictionary<int, Pack>();
            WritePack(new Pack(1, new List<Level>()));
        }

        public Dictionary<int, Pack> OwnedPacks;
        /// <summary>
        /// The largest level count of any pack, not a level id; e.g. packs with 3 and 7 levels give
        /// 7.
        /// </summary>
        public int MaxLevel { get { return OwnedPacks.Max(i => i.Value.LevelCount); } }

        public Pack GetPack(int pId)
        {
            if (OwnedPacks.ContainsKey(pId))
                return OwnedPacks[pId];
            return null;
        }

        public void LoadPack(Pack pPack)
        {
            if (!OwnedPacks.ContainsKey(pPack.Id))
            {
                OwnedPacks.Add(pPack.Id, pPack);
            }
            else
            {
                foreach (KeyValuePair<int, Level> kv in pPack.Levels)
                {
                    OwnedPacks[pPack.Id].LoadLevel(kv.Value);
                }
            }
        }

        public void WritePack(Pack pPack)
        {
            if (!OwnedPacks.ContainsKey(pPack.Id))
            {
                OwnedPacks.Add(pPack.Id, pPack);
                Model.Instance.WritePack(pPack);
            }
            else
            {
                foreach (KeyValuePair<int, Level> kv in pPack.Levels)
                {
                    OwnedPacks[pPack.Id].WriteLevel(kv.Value);
                }
            }
        }
    }
}
