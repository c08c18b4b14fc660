using System;
using UnityEngine;
using UnityGame.App.Game.Define;

namespace UnityGame.App.Game
{
    /// <summary>
    /// Placement of one road piece within its stage section. Pos and Rot are in the section's
    /// frame; a piece starts at its own origin and runs along its local up.
    /// </summary>
    [Serializable]
    public class RoadData : ICloneable
    {
        public RoadType RoadType;
        public RoadSubType SubType;
        public Vector3 Pos;
        public Quaternion Rot = Quaternion.identity;
        /// <summary>
        /// Length of a straight or level-up piece; curves have a fixed shape.
        /// </summary>
        public float Length;
        /// <summary>
        /// Curve point and curve pieces: the direction in which the turn is entered, in the
        /// section's frame.
        /// </summary>
        public Quaternion StartQuat = Quaternion.identity;
        /// <summary>
        /// Curve point and curve pieces: the direction in which the turn is left, in the section's
        /// frame.
        /// </summary>
        public Quaternion EndQuat = Quaternion.identity;

        public bool IsCurvePoint() => RoadType == RoadType.CurvePoint;

        public object Clone()
        {
            return MemberwiseClone();
        }
    }
}
