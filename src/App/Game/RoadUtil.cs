using UnityEngine;
using UnityGame.App.Game.Define;

namespace UnityGame.App.Game
{
    /// <summary>
    /// Road geometry shared by the stage, the pieces and the scenery.
    ///
    /// A piece starts at its origin on the road's centre line, facing its local up. Straight and
    /// level-up pieces run Length along up. A curve turns 90 degrees round its curve point, which
    /// sits Radius to the left of the start (to the right when flipped); the car drifts round that
    /// point, so the curve's centre line is the circle of that radius.
    /// </summary>
    public static class RoadUtil
    {
        /// <summary>
        /// Radius of a large curve. With half the road's width (2.5) added it stays under the 5
        /// units within which the stage hands out a curve point.
        /// </summary>
        public const float CurveLRadius = 3.5f;

        /// <summary>
        /// Radius of a small curve.
        /// </summary>
        public const float CurveSRadius = 2.0f;

        /// <summary>
        /// Where a piece ends in its own frame (pos) and the turn from its start to its end (rot).
        /// A curve point marks a turn and does not extend: it ends where it is, facing the turn's
        /// exit.
        /// </summary>
        public static void CalcPosAndRot(RoadData data, out Vector3 pos, out Quaternion rot)
        {
            var flip = data.SubType == RoadSubType.Flip ? -1f : 1f;
            switch (data.RoadType)
            {
                case RoadType.CurveL:
                case RoadType.CurveS:
                    var radius = data.RoadType == RoadType.CurveL ? CurveLRadius : CurveSRadius;
                    pos = new Vector3(-radius * flip, radius, 0f);
                    rot = Quaternion.Euler(0f, 0f, 90f * flip);
                    break;
                case RoadType.CurvePoint:
                    pos = Vector3.zero;
                    rot = data.EndQuat;
                    break;
                default:
                    pos = new Vector3(0f, data.Length, 0f);
                    rot = Quaternion.identity;
                    break;
            }
        }

        /// <summary>
        /// The point of the segment from start to end nearest to p.
        /// </summary>
        public static Vector2 NearestPointOnLine(Vector2 p, Vector2 start, Vector2 end)
        {
            var line = end - start;
            var sqr = line.sqrMagnitude;
            if (sqr == 0f)
            {
                return start;
            }
            var t = Mathf.Clamp01(Vector2.Dot(p - start, line) / sqr);
            return start + line * t;
        }

        /// <summary>
        /// True when target lies behind pos along the up of quat and more than distance away, i.e.
        /// the player at pos has left it behind.
        /// </summary>
        public static bool CheckDissapearFromDirAndDistance(Vector2 pos, Vector2 target, Quaternion quat, float distance)
        {
            var dir = (Vector2)(quat * Vector3.up);
            var diff = pos - target;
            return Vector2.Dot(diff, dir) > 0f && diff.sqrMagnitude > distance * distance;
        }
    }
}
