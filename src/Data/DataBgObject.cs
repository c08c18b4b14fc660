using System.Collections.Generic;
using UnityEngine;
using UnityGame.App.Game;

namespace UnityGame.Data
{
    /// <summary>
    /// Asset holding the scenery placed along each stage section.
    /// </summary>
    [CreateAssetMenu(menuName = "Skeleton/BgObject")]
    public class DataBgObject : DataBase
    {
        public List<BgObjectStageData> BgObjects;
    }

    /// <summary>
    /// Scenery of one stage section, found by the section's phase key; positions are in the
    /// section's frame.
    /// </summary>
    [System.Serializable]
    public class BgObjectStageData
    {
        public PhaseData Phase;
        public List<BgObjectData> BgObjectList;
    }
}
