using System.Collections.Generic;
using UnityEngine;

namespace UnityGame.Data
{
    /// <summary>
    /// Asset listing the achievements, in the order they are released, and the skip cost.
    /// </summary>
    [CreateAssetMenu(menuName = "Skeleton/Achievement")]
    public class DataAchievement : DataBase
    {
        public List<AchievementParam> Achievements;

        /// <summary>
        /// Coins for the first skip; each skip made raises it by SkipCostCoefficient.
        /// </summary>
        public int SkipCostBase;
        public int SkipCostCoefficient;
    }

    /// <summary>
    /// One achievement: ID, condition, the amount the condition needs and the coins it pays.
    /// </summary>
    [System.Serializable]
    public class AchievementParam
    {
        public int ID;
        public AchievementConditions Type;
        public int Amount;
        public int RewardCoin;
    }
}
