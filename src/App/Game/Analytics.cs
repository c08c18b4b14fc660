/*
 * Sends analytics events through AdbrixUtility: a first-boot start event, a play summary when the
 * app is paused, and fixed-name events raised by the static methods. Start wires UniRx
 * subscriptions on the stage status, the player's road info and the ad-showing streams into local
 * counters. OnApplicationPause feeds the pause subject that decides when the summary is sent. The
 * skin methods read the serialized skin data through the static instance set in Awake, so they log
 * nothing until an instance has woken.
 */
using System;
using System.Linq;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using UnityGame.Ad;
using UnityGame.App.Game.Player;
using UnityGame.App.Manager;
using UnityGame.Data;
using UnityGame.Utility;

namespace UnityGame.App.Game
{
    /// <summary>
    /// アナリティクス
    /// </summary>
    public class Analytics : MonoBehaviour
    {
        /// <summary>
        /// スキン設定
        /// </summary>
        [SerializeField]
        private DataSkin _DataSkin;

        /// <summary>
        /// Set in Awake and read by the static skin methods; it stays null until a component has
        /// woken, and the last one to wake replaces any earlier one.
        /// </summary>
        private static Analytics _Instance;
        /// <summary>
        /// Receives every pause change, but only true values pass into the summary subscription
        /// built in Start.
        /// </summary>
        private UniRx.Subject<bool> _PauseStream = new UniRx.Subject<bool>();

        // Use this for initialization
        void Awake()
        {
            _Instance = this;
        }

        /// <summary>
        /// 開始
        /// </summary>
        private void Start()
        {
            // 初回起動
            if (Config.IsFirstBoot)
            {
                // 起動
                AdbrixUtility.SendFirstTime("Start_up");
            }

            var stage = GameObject.FindWithTag("Game/Stage")?.GetComponent<Stage>();

            // reset is armed by each Init status so that only the first Game status after it
            // counts as a new play; repeated Game statuses without an Init in between are not
            // counted again.
            var reset = false;
            var playCount = 0;
            var maxLv = 0;
            // 初期化中はリセット
            stage.OnGameStatusStream().Where(x => x == Define.GameStatus.Init).Subscribe(_ =>
            {
                reset = true;
            });
            // ゲーム開始でカウント
            stage.OnGameStatusStream().Where(x => x == Define.GameStatus.Game).Where(_ => reset).Subscribe(_ =>
            {
                reset = false;
                ++playCount;
            });
            // 最大Lv
            var prov = GameObject.FindWithTag("Player").GetComponent<Player.Provider>();
            // Null road infos are skipped; maxLv keeps the highest level seen since the last
            // summary was sent.
            prov.OnRoadInfoStream.Where(x => x != null).Subscribe(x =>
            {
                maxLv = Mathf.Max(maxLv, x.Level.Lv);
            });
            // 広告表示
            var isShowedAds = false;
            // If OnStreamShowing returns null no subscription is made; otherwise the latest value
            // from either ad stream sets the flag, so no summary is sent while it is true.
            AdVideo.OnStreamShowing()?.Subscribe(x => { isShowedAds = x; });
            AdInterstitial.OnStreamShowing()?.Subscribe(x => { isShowedAds = x; });
            _PauseStream
                .Where(x => x)
                .Where(_ => playCount > 0)
                .Where(_ => isShowedAds == false)
                .Subscribe(_ =>
                {
                    // Example: three plays reaching level 7 give the event name play3_max7.
                    var name = string.Format("play{0}_max{1}", playCount, maxLv);

                    AdbrixUtility.SendFirstTime(name);
                    AdbrixUtility.SendRetention(name);

                    // Both counters restart from zero, so the next summary covers only plays after
                    // this one, and the playCount > 0 filter skips a pause when nothing was
                    // played.
                    playCount = maxLv = 0;
                });
        }

        /// <summary>
        /// アプリの状態遷移が起きたら
        /// </summary>
        /// <param name="pause">イベント</param>
        void OnApplicationPause(bool pause)
        {
            _PauseStream?.OnNext(pause);
        }
        /// <summary>
        /// 動画広告のコイン2倍
        /// </summary>
        public static void OnAdsVideoResult()
        {
            AdbrixUtility.SendRetention("getcoin_x2");
        }

        /// <summary>
        /// 動画広告のコンティニュー
        /// </summary>
        public static void OnAdsVideoContinue()
        {
            AdbrixUtility.SendRetention("continue");
        }

        /// <summary>
        /// 動画広告のスキン
        /// </summary>
        public static void OnAdsVideoSkin()
        {
            AdbrixUtility.SendRetention("getcoin_100");
        }

        /// <summary>
        /// 実績取得
        /// </summary>
        /// <param name="no">番号</param>
        public static void OnAchieveGet(int no)
        {
            // The number is appended directly, e.g. no 5 sends achieve_get5.
            AdbrixUtility.SendRetention(string.Format("achieve_get{0}", no));
        }

        /// <summary>
        /// 実績プレゼント
        /// </summary>
        /// <param name="no">番号</param>
        public static void OnAchieveClaim(int no)
        {
            AdbrixUtility.SendRetention(string.Format("achieve_claim{0}", no));
        }

        /// <summary>
        /// 実績スキップ
        /// </summary>
        /// <param name="no">番号</param>
        public static void OnAchieveSkip(int no)
        {
            AdbrixUtility.SendRetention(string.Format("achieve_skip{0}", no));
        }

        /// <summary>
        /// コインスキン獲得
        /// </summary>
        public static void OnSkinCoin()
        {
            // Without an instance there is no skin data to read, so the event is skipped silently.
            if (_Instance == null)
            {
                return;
            }
            if (SaveManager.Instance == null)
            {
                return;
            }

            var skins = _Instance._DataSkin.Skins.Where(x => x.Type == UnityGame.Data.SkinConditions.Coin).ToList();
            // Counts the coin-condition skins whose ID appears in the saved skin list; e.g. two
            // owned coin skins send getskin_coin2.
            var cnt = skins.Count(x => SaveManager.Instance.Game.Skins.Any(y => y.ID == x.ID));

            // ログ
            AdbrixUtility.SendRetention(string.Format("getskin_coin{0}", cnt));
        }

        /// <summary>
        /// 毎日ログインスキン獲得
        /// </summary>
        public static void OnSkinDaily()
        {
            if (_Instance == null)
            {
                return;
            }
            if (SaveManager.Instance == null)
            {
                return;
            }

            // Same count as in OnSkinCoin but over login-bonus skins, logged as getskin_daily
            // followed by the count.
            var skins = _Instance._DataSkin.Skins.Where(x => x.Type == UnityGame.Data.SkinConditions.Loginbonus).ToList();
            var cnt = skins.Count(x => SaveManager.Instance.Game.Skins.Any(y => y.ID == x.ID));

            // ログ
            AdbrixUtility.SendRetention(string.Format("getskin_daily{0}", cnt));
        }

        /// <summary>
        /// 広告視聴スキン獲得
        /// </summary>
        public static void OnSkinAds()
        {
            if (_Instance == null)
            {
                return;
            }
            if (SaveManager.Instance == null)
            {
                return;
            }

            var skins = _Instance._DataSkin.Skins.Where(x => x.Type == UnityGame.Data.SkinConditions.RewardAds).ToList();
            var cnt = skins.Count(x => SaveManager.Instance.Game.Skins.Any(y => y.ID == x.ID));

            // ログ
            AdbrixUtility.SendRetention(string.Format("getskin_video{0}", cnt));
        }
    }
}
