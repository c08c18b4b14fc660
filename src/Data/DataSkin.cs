/*
 * Defines the skin catalogue asset and the per-skin entry; skins are matched by ID, as
 * StagePromotion does when it adds every catalogue skin to the save.
 */
using System.Collections.Generic;
using UnityEngine;

namespace UnityGame.Data
{
    [CreateAssetMenu(menuName = "Skeleton/Skin")]
    public class DataSkin : DataBase
    {
        public List<SkinParam> Skins;

        /// <summary>
        /// 広告を見た時のコイン
        /// </summary>
        public int AddCoinAds;

        /// <summary>
        /// ランダム解放のコイン
        /// </summary>
        public int CostUnlockRandom;
    }

    [System.Serializable]
    public class SkinParam
    {
        public int ID;
        public string Name;
        public SkinConditions Type;
        public int Amount;
    }
}
