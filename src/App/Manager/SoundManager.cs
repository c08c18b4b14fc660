using UnityEngine;
using UnityGame.Core;

namespace UnityGame.App.Manager
{
    /// <summary>
    /// サウンド管理クラス.
    /// </summary>
    [DisallowMultipleComponent]
    public partial class SoundManager : UnityGame.Core.SoundSystem
    {
        /// <summary>
        /// SE.
        /// </summary>
        public enum Se
        {
            /// <summary>
            /// 決定.
            /// </summary>
            Decide = 0,

            /// <summary>
            /// 閉じる.
            /// </summary>
            Close,

            /// <summary>
            /// ポップアップ.
            /// </summary>
            Popup,

            /// <summary>
            /// スタート.
            /// </summary>
            Start,

            /// <summary>
            /// コイン.
            /// </summary>
            Coin,

            /// <summary>
            /// コイン.
            /// </summary>
            CoinMany,

            /// <summary>
            /// ドリフト開始監視.
            /// </summary>
            DriftStart,

            /// <summary>
            /// ドリフト移行監視.
            /// </summary>
            Drift1,

            /// <summary>
            /// ドリフト移行監視.
            /// </summary>
            Drift2,

            /// <summary>
            /// ドリフト移行監視.
            /// </summary>
            Drift3,

            /// <summary>
            /// アフタートルク.
            /// </summary>
            Posting,

            /// <summary>
            /// 死亡.
            /// </summary>
            Die,

            /// <summary>
            /// リトライタイム.
            /// </summary>
            RetryTime,

            /// <summary>
            /// フィーバー開始.
            /// </summary>
            FeverStart,

            ///<summary>
            /// シフトステージ変更.
            ///</summary>
            ShiftStage,
        }

        /// <summary>
        /// インスタンス.
        /// </summary>
        /// <value>The instance.</value>
        public static SoundManager Instance { get { return (SoundManager)(UnityGame.Core.Singleton<UnityGame.Core.SoundSystem>.Instance); } }

        /// <summary>
        /// Runs base.Awake first so the singleton exists before the saved settings are applied.
        /// </summary>
        protected override void Awake()
        {
            base.Awake();

            // 保存した設定を反映.
            SetSoundSetting(SaveManager.Instance.Config.IsSe, SaveManager.Instance.Config.IsBgm);
        }

        /// <summary>
        /// These overrides only forward to the base class and exist as extension points.
        /// </summary>
        protected override void UpdateBgm()
        {
            base.UpdateBgm();
        }

        protected override void UpdateSe()
        {
            base.UpdateSe();
        }

        /// <summary>
        /// バックグラウンド音楽の再生.
        /// </summary>
        /// <param name="id">バックグラウンド音楽ID</param>
        /// <param name="time">フェード時間</param>
        public void PlayBgm(Bgm id, float time = 1.0f)
        {
            // The enum is cast to an int index, so the order of Bgm values has to match the base
            // class's clip list.
            PlayBgm((int)id, time);
        }

        /// <summary>
        /// 停止.
        /// </summary>
        /// <param name="id">バックグラウンド音楽ID.</param>
        public void StopBgm(Bgm id, float time = 1.0f)
        {
            StopBgm((int)id, time);
        }

        /// <summary>
        /// 効果音の再生.
        /// </summary>
        /// <param name="id">効果音ID</param>
        public int PlaySe(Se id)
        {
            // The order of Se members is the clip index, so inserting a member in the middle
            // shifts every later sound.
            return PlaySe((int)id);
        }

        /// <summary>
        /// SE停止.
        /// </summary>
        /// <param name="id">Id.</param>
        /// <param name="index">Index.</param>
        public void StopSe(Se id, int index)
        {
            // index is the value returned by PlaySe, which picks out one playing instance of the
            // effect.
            StopSe((int)id, index);
        }

        /// <summary>
        /// SE再生中か？.
        /// </summary>
        /// <returns><c>true</c>, if planing se was ised, <c>false</c> otherwise.</returns>
        /// <param name="id">Id.</param>
        /// <param name="index">Index.</param>
        public bool IsPlayingSe(Se id, int index)
        {
            return IsPlayingSe((int)id, index);
        }
    }
}
