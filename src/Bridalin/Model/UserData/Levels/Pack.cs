/*
 * Keeps one pack's levels in a dictionary keyed by level id and derives totals from it. LoadLevel
 * merges data read back from storage without writing anything, while WriteLevel merges a new
 * result and then hands the kept level to the model.
 */
using System.Collections.Generic;
using System.Linq;

using UnityEngine;

namespace Bridalin.Model.UserData.Levels
{
    public class Pack
    {
        public int LevelsInPack;

        public int Id { get; set; }
        public Dictionary<int, Level> Levels { get; private set; }

        public int LevelCount
        {
            get { return Levels.Count; }
        }

        public int getMaxLevel()
        {
            // Gives the key of the entry enumerated last, and throws for a pack with no levels.
            return Levels.ElementAt(Levels.Count-1).Key;
        }

        public int CrownsCount
        {
            get { return Levels.Sum(l => l.Value.Crowns); }
        }

        public Pack(int pId, List<Level> pLevels)
        {
            Id = pId;
            // With a null list Levels stays null, so every member that reads it throws; a level id
            // repeated in the list makes Add throw.
            if (pLevels != null)
            {
                Levels = new Dictionary<int, Level>();
                foreach (Level level in pLevels)
                {
                    Levels.Add(level.Id, level);
                }
            }
        }

        public Level GetLevel(int pId)
        {
            if (Levels.ContainsKey(pId))
                return Levels[pId];
            return null;
        }

        internal void LoadLevel(Level pLevel)
        {
            // Only Points is taken for a level already known; its crowns, bonus and tries stay as
            // they are.
            bool update = Levels.ContainsKey(pLevel.Id);
            if (update)
            {
                Levels[pLevel.Id].Points = pLevel.Points;
            }
            else
            {
                Levels.Add(pLevel.Id, pLevel);
            }
        }

        /// <summary>
        /// Points and Crowns are overwritten only by a result with more points, while bonus and
        /// tries always are. The model is written with the level as it is kept.
        /// </summary>
        public void WriteLevel(Level pLevel)
        {
            Debug.Log("WriteLevel");
            bool update = Levels.ContainsKey(pLevel.Id);
            if (update)
            {
                if (pLevel.Points > Levels[pLevel.Id].Points)
                {
                    Levels[pLevel.Id].Points = pLevel.Points;
                    Levels[pLevel.Id].Crowns = pLevel.Crowns;
                }
                Levels[pLevel.Id].Cur_Bonus = pLevel.Cur_Bonus;
                Levels[pLevel.Id].N_Try = pLevel.N_Try;
            }
            else
            {
                Levels.Add(pLevel.Id, pLevel);
            }
            Model.Instance.WriteLevel(Levels[pLevel.Id], update);
        }
    }
}
