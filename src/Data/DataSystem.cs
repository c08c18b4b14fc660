/*
 * Defines an asset, made from the Skeleton/System menu, of ad timing settings: popup delay and
 * interval, and the interstitial interval.
 */
using UnityEngine;

namespace UnityGame.Data
{
    [CreateAssetMenu(menuName = "Skeleton/System")]
    public class DataSystem : DataBase
    {
        public float AdPopupDelay;

        /// <summary>広告ポップアップ</summary>
        public int AdPopupInterval = 3;

        /// <summary>インタースティシャルの広告間隔</summary>
        public int AdInterstitialInterval = 7;
    }
}
