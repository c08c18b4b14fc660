using UnityEngine;
using UnityGame.Data;

namespace UnityGame.App.Game
{
    /// <summary>
    /// Placement record for one road piece: its number, data and level, and the section origin
    /// (Pos, Quat) it is placed from.
    /// </summary>
    public class RoadInfo
    {
        public int No { get; set; }
        public RoadData Road { get; set; }
        public LevelData Level { get; set; }
        public PhaseData Phase { get; set; }
        public GameObject Object { get; set; }
        public Vector3 Pos { get; set; }
        public Quaternion Quat { get; set; } = Quaternion.identity;
        /// <summary>
        /// The piece's road surface, set by the piece when it is placed.
        /// </summary>
        public SpriteRenderer Renderer { get; set; }
    }
}
