/*
 * Holds the app's save data, a config part and a game part, for the SaveSystem base class. The
 * base class reaches that data through _AppData and is handed the AES values through the
 * overrides. LoadJson swaps in a freshly parsed object. CompletedLoad then fills in a missing Guid
 * and pushes the loaded coin and score into reactive streams. Game code changes Coin and Score
 * through the properties here, so listeners such as the coin counter see each new value.
 */
using System;
using System.Collections.Generic;
using LitJson;
using UnityEngine;
using UniRx;
using UnityGame.Data;

namespace UnityGame.App.Manager
{
    /// <summary>
    /// セーブデータ.
    /// </summary>
    [DisallowMultipleComponent]
    public class SaveManager : UnityGame.Core.SaveSystem
    {
        #region local class

        /// <summary>
        /// Field initializers are the defaults for a save that has no stored config, e.g. sound
        /// effects and music both on at first launch.
        /// </summary>
        [Serializable]
        public class ConfigData
        {
            /// <summary>
            /// クリック時効果音.
            /// </summary>
            public bool IsSe = true;

            /// <summary>
            /// 再生中のBGM.
            /// </summary>
            public bool IsBgm = true;

            /// <summary>
            /// レビュー済み.
            /// </summary>
            public bool IsReview = false;

            /// <summary>
            /// レビューカウント.
            /// </summary>
            public int ReviewCount = 0;

            /// <summary>
            /// 初回起動.
            /// </summary>
            public bool IsFirstBoot = true;

            /// <summary>
            /// チュートリアル済み.
            /// </summary>
            public bool IsTutorial = false;
        }

        /// <summary>
        /// Score and coin are kept in private fields that only ever hold the output of
        /// Protector.Mask. Code must go through the Score and Coin properties, never the fields.
        /// </summary>
        [Serializable]
        public class GameData
        {
            #region serializable

            /// <summary>
            /// 得点.
            /// </summary>
            private int _Score;

            /// <summary>
            /// コイン数.
            /// </summary>
            private int _Coin;

            /// <summary>
            /// スキップ回数.
            /// </summary>
            public int SkipCount = 0;

            /// <summary>
            /// The field name is spelled Acievements, and other code uses that spelling; renaming
            /// it would also change the serialized member name.
            /// </summary>
            public List<AchievementData> Acievements = new List<AchievementData>();

            /// <summary>
            /// ログインボーナス更新時刻.
            /// </summary>
            public long LoginbonusTicks;

            /// <summary>
            /// ログインボーナス受け取り回数.
            /// </summary>
            public int LoginbonusCount;

            /// <summary>
            /// 広告.
            /// </summary>
            /// <value>The ad.</value>
            public AdData Ad { get; set; } = new AdData();

            /// <summary>
            /// スキン番号.
            /// </summary>
            public int SkinNo = 1;

            /// <summary>
            /// スキン.
            /// </summary>
            public List<SkinData> Skins = new List<SkinData>();

            /// <summary>
            /// 識別.
            /// </summary>
            public string Guid = string.Empty;
            #endregion
            #region none-serializable

            /// <summary>
            /// This field initializer runs before the constructor body, so _Protector already
            /// exists when the constructor sets Score and Coin.
            /// </summary>
            private Protector _Protector = new Protector();

            #endregion

            public GameData()
            {
                // Going through the setters stores the masked form of zero rather than a raw zero
                // in the backing fields.
                Score = 0;
                Coin = 0;
            }

            public int Score
            {
                // The getter returns Mask applied to the stored field, and the setter stores Mask
                // of the incoming value. Both directions pass through the same call.
                get { return _Protector.Mask(_Score); }
                set { _Score = _Protector.Mask(value); }
            }

            public int Coin
            {
                get { return _Protector.Mask(_Coin); }
                set { _Coin = _Protector.Mask(value); }
            }
        }

        [System.Serializable]
        public class AchievementData
        {
            /// <summary>
            /// AchievementItem uses the integer value of Status as an index into its sprite and
            /// action arrays, so the enum order must match those arrays.
            /// </summary>
            public AchievementStatus Status;
            public int ID;
            public int Count;
        }

        [System.Serializable]
        public class SkinData
        {
            public SkinStatus Status;
            public int ID;
            public int Count;
        }

        /// <summary>
        /// AdInterstitial reads these counters: interstitials stay off while PopupCount is zero,
        /// and InterstitialCount counts game overs between interstitials.
        /// </summary>
        [Serializable]
        public class AdData
        {
            /// <summary>
            /// 広告表示バナーの連続表示を防止するカウント.
            /// </summary>
            public int PopupCount;

            /// <summary>
            /// 広告表示インタースティシャルの連続表示を防止するカウント.
            /// </summary>
            public int InterstitialCount;
        }

        [Serializable]
        public class SaveData : SaveDataBase
        {
            /// <summary>
            /// 環境データ.
            /// </summary>
            public ConfigData Config = new ConfigData();

            /// <summary>
            /// ゲームデータ.
            /// </summary>
            public GameData Game = new GameData();
        }
        #endregion

        /// <summary>
        /// データ.
        /// </summary>
        private SaveData _SaveData = new SaveData();

        protected override string AesIV { get { return "AES_IV_HERE_16CH"; } }

        protected override string AesKey { get { return "AES_KEY_HERE_16C"; } }

        /// <summary>
        /// インスタンス.
        /// </summary>
        /// <value>The instance.</value>
        public static SaveManager Instance { get { return (SaveManager)(UnityGame.Core.Singleton<UnityGame.Core.SaveSystem>.Instance); } }

        /// <summary>
        /// データ.
        /// </summary>
        /// <value>The base data.</value>
        protected override SaveDataBase _AppData { get { return _SaveData; } }

        /// <summary>
        /// 設定データ.
        /// </summary>
        /// <value>The config.</value>
        public ConfigData Config { get { return _SaveData.Config; } }

        /// <summary>
        /// ゲームデータ.
        /// </summary>
        /// <value>The game.</value>
        public GameData Game { get { return _SaveData.Game; } }

        /// <summary>
        /// 読込.
        /// </summary>
        protected override void LoadJson(string json)
        {
            // This replaces the whole SaveData object, including a new GameData. The Config and
            // Game getters read through _SaveData, so they return the loaded data from now on.
            _SaveData = JsonMapper.ToObject<SaveData>(json);
        }

        /// <summary>
        /// セーブデータ読込完了.
        /// </summary>
        protected override void CompletedLoad()
        {
            // A Guid is generated only when the loaded data has none; it is kept in memory and
            // stored the next time the data is saved.
            if (string.IsNullOrEmpty(Game.Guid))
            {
                Game.Guid = System.Guid.NewGuid().ToString();
            }

            // Assigning the loaded values back through the session properties runs their setters,
            // which push the values into the coin and score streams for existing subscribers.
            Coin = Game.Coin;
            Score = Game.Score;
        }

        /// <summary>
        /// 保存完了.
        /// </summary>
        protected override void CompletedSave()
        {
        }

        #region session game

        /// <summary>
        /// Holds the most recent coin value that was pushed; only the Coin setter writes to it.
        /// </summary>
        private ReactiveProperty<int> _StreamCoin = new ReactiveProperty<int>();

        /// <summary>
        /// 更新ストリーム.
        /// </summary>
        /// <value>The stream coin.</value>
        public IObservable<int> StreamCoin { get { return _StreamCoin; } }

        /// <summary>
        /// コイン.
        /// </summary>
        public int Coin
        {
            get
            {
                return Game.Coin;
            }
            set
            {
                // Writes into GameData first, then publishes the value read back through GameData,
                // so subscribers get exactly what the getter would return.
                Game.Coin = value;

                _StreamCoin.Value = Game.Coin;
            }
        }

        private ReactiveProperty<int> _StreamScore = new ReactiveProperty<int>();

        /// <summary>
        /// 更新ストリーム.
        /// </summary>
        /// <value>The stream score.</value>
        public IObservable<int> StreamScore { get { return _StreamScore; } }

        /// <summary>
        /// 得点.
        /// </summary>
        public int Score
        {
            get
            {
                return Game.Score;
            }
            set
            {
                // Same pattern as Coin: store in GameData, then publish the stored value on the
                // score stream.
                Game.Score = value;

                _StreamScore.Value = Game.Score;
            }
        }
        #endregion

    }
}
