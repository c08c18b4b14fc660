using System.Collections.Generic;
using UnityEngine;

namespace UnityGame.Data
{
    /// <summary>
    /// Asset holding the settings of each level.
    /// </summary>
    [CreateAssetMenu(menuName = "Skeleton/Level")]
    public class DataLevel : DataBase
    {
        /// <summary>
        /// Looked up by Lv; the stage climbs from level 1 up to the highest Lv listed.
        /// </summary>
        public List<LevelData> Levels;
    }
}
