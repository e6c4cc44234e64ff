/*
 * A static level entry; Pack builds one for each level id in its parsed JSON.
 */
using Bridalin.Model.StaticData.Items;
using UnityEngine;

namespace Bridalin.Model.StaticData.Levels
{
    public class Level
    {
        
        public Level(object lLevelData)
        {

            
        }
    }
}
