using System.Collections.Generic;
using UnityEngine;
using UnityGame.App.Game.Define;

namespace UnityGame.Data
{
    /// <summary>
    /// GameSceneレベル設定
    /// Stage.csから配置形式等を設定する
    /// </summary>
    [System.Serializable]
    public class LevelData : System.ICloneable
    {
        /// <summary>
        /// レベル
        /// </summary>
        public int Lv;

        /// <summary>
        /// 得られるコイン量
        /// </summary>
        public int Coin;

        /// <summary>
        /// フィーバー時のコイン獲得量倍率
        /// </summary>
        public float FeverCoinRate;

        /// <summary>
        /// スピードの倍率
        /// </summary>
        public float SpeedRate = 1f;

        /// <summary>
        /// 道幅
        /// </summary>
        public RoadWidth Width;

        /// <summary>
        /// 続けて同じ形の道を何個生成するか
        /// </summary>
        public int PhaseFrontNum;

        /// <summary>
        /// 背景色
        /// </summary>
        public Color BgColor;

        /// <summary>
        /// 1週目の道
        /// </summary>
        public List<PhaseData> PhaseFront;

        /// <summary>
        /// 2週目の道
        /// </summary>
        public List<PhaseData> PhaseSecond;

        /// <summary>
        /// MemberwiseClone copies field by field, so both phase lists and any other reference
        /// fields stay shared with the source.
        /// </summary>
        public object Clone() => MemberwiseClone();

        public LevelData Copy()
        {
            // The shallow clone keeps Lv, Coin, rates, width and colour.
            var level = (LevelData) Clone();
            // The phase lists are cleared rather than shared, so a copy never edits the source's
            // lists; callers must assign new lists before reading them.
            level.PhaseFront  = null;
            level.PhaseSecond = null;
            return level;
        }
    }
}
