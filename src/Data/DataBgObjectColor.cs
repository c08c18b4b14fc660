using System.Collections.Generic;
using UnityEngine;

namespace UnityGame.Data
{
    /// <summary>
    /// Asset holding the scenery colours of each level.
    /// </summary>
    [CreateAssetMenu(menuName = "Skeleton/BgObjectColor")]
    public class DataBgObjectColor : DataBase
    {
        public List<ColorParam> Params;

        /// <summary>
        /// Colours of one level, indexed by BgObjectColorType.
        /// </summary>
        [System.Serializable]
        public class ColorParam
        {
            public int Lv;
            public List<Color> Colors;
        }
    }
}
