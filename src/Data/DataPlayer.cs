/*
 * Defines an asset, made from the Skeleton/Player menu, that holds one set of player tuning:
 * speed, drift and straightening limits, reaction values, level-up timing and trail colours.
 */
using System;
using UnityEngine;

namespace UnityGame.Data
{
    [CreateAssetMenu(menuName = "Skeleton/Player")]
    public class DataPlayer : DataBase
    {
        [Serializable]
        public class PlayerData
        {
            /// <summary>
            /// Base speed; StagePromotion multiplies it by the chosen level's SpeedRate.
            /// </summary>
            public float    Speed;
            public float    DriftAngleMax;
            public float    DriftAngleAddPower;
            public float    DriftAngleAddPowerMax;
            public float    AdjustStraightRange;
            public float    AdjustStraightPower;
            public float    ReactionStart;
            public float    ReactionPower;
            public float    ReactionDecelerationPower;
            
            public float LevelupTime;
            public AnimationCurve LevelupSpeedCurve;

            public Gradient DefaultTrailColor;
            public Gradient PerfectTurnTrailColor;
        }

        public PlayerData Data;
    }
}
