/*
 * Keeps a fixed table of debug toggles indexed by ContentId. Other code can read and set the
 * toggles and subscribe to their changes, and the class draws them as a scaled IMGUI menu where
 * each tap cycles a value. Update also shows the frame rate while the Fps toggle is on, and
 * OnTapMenu opens the menu with time paused. The table is static, so its values and subjects
 * outlive any one instance.
 */
using System;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using UnityGame.Core;

namespace UnityGame.Develop
{
    /// <summary>デバッグ設定システム</summary>
    public class DevelopSystem : Singleton<DevelopSystem>
    {
        /// <summary>通知間隔</summary>
        private const float Interval = 0.5f;

        /// <summary>デバッグ設定項目</summary>
        public enum ContentId
        {
            /// <summary>フレームレート</summary>
            Fps,
            /// <summary>デバッグ情報</summary>
            ShowDebugInfo,
            Ads,
            CameraDistance,
            FeverForever,
            NoneFever,
            IsTutorial,
            /// <summary>ログボ時間リセット</summary>
            ResetLoginDate,
            /// <summary>コイン追加</summary>
            AddCoin,
            /// <summary>Hud消す</summary>
            HudOff,
            /// <summary>
            /// Count sentinel: it equals the number of table entries, so it is not a valid index.
            /// </summary>
            Max,
        }

        /// <summary>振る動作のデバッグ設定値</summary>
        private class DebugSetting
        {
            /// <summary>テキスト生成処理</summary>
            public delegate string DelegateText(int value);
            
            /// <summary>取得したい値</summary>
            /// <value>The Value.</value>
            public int Value { get; set; }
            /// <summary>設定したい値の数-1</summary>
            /// <value>The max value.</value>
            public int MaxValue { get; set; } = 2; // めんどくさいので、とりあえず固定
            /// <summary>値変更通知</summary>
            /// <value>The stream for change value.</value>
            public Subject<int> StreamChangeValue { get; } = new Subject<int>();
            /// <summary>初期値名</summary>
            public string Name { get; set; }
            /// <summary>表示テキスト</summary>
            public DelegateText GetText { get; set; }

            public DebugSetting()
            {
                // The default text shows OFF for 0 and ON for any other value.
                GetText = (value) => value == 0 ? "OFF": "ON";
            }
        }

        [SerializeField] GameObject _UI;
        [SerializeField] Text _TextFps;
        [SerializeField] GameObject _FooterBg;

        private float _OldTime;
        private int _Frame;
        private float _FrameRate;
        
        private Canvas _Canvas;
        
        /// <summary>操作設定リスト</summary>
        private static readonly DebugSetting[] _DebugSetting =
        {
            new DebugSetting() {Name = "FPS表示", Value = 1},
            new DebugSetting() {Name = "デバッグ表示", Value = 0},
            new DebugSetting() {Name = "広告表示", Value = 1},
            new DebugSetting() {Name = "カメラ距離", Value = 0},
            new DebugSetting() {Name = "常時フィーバー", Value = 0},
            new DebugSetting() {Name = "フィーバーしない", Value = 0},
            new DebugSetting() {Name = "チュートリアル", Value = 0},
            new DebugSetting() {Name = "ログボ時間リセット", Value = 0},
            new DebugSetting() {Name = "コイン+10000", Value = 0},
            new DebugSetting() {Name = "Hud off", Value = 0},
        };

        void SetSetting()
        {
        }

        // IObservableを返す関数
        public IObservable<int> GetEventChangeValue(ContentId id)
        {
            // The cast turns each ContentId into a table index, so the enum order must match the
            // table order.
            return _DebugSetting[(int) id].StreamChangeValue;
        }

        /// <summary>
        /// Disposing the subject ends it for every subscriber of that setting, and the static table
        /// keeps the disposed subject from then on.
        /// </summary>
        public void RemoveEventChangeValue(ContentId id)
        {
            // アンバインド
            _DebugSetting[(int) id].StreamChangeValue.Dispose();
        }

        /// <summary>
        /// Notifies subscribers only when onnext is true; by default the change is silent.
        /// </summary>
        public void SetValue(ContentId id, int value, bool onnext = false)
        {
            _DebugSetting[(int)id].Value = value;
            if (onnext)
                _DebugSetting[(int)id].StreamChangeValue.OnNext(value);
        }

        /// <summary>
        /// Any nonzero value counts as on.
        /// </summary>
        public bool IsOn(ContentId id)
        {
            return _DebugSetting[(int) id].Value != 0;
        }

        public int GetValue(ContentId id)
        {
            return _DebugSetting[(int) id].Value;
        }

        void Awake()
        {
            // Queues this whole GameObject, its debug UI included, for destruction at the end of
            // the frame.
            Destroy(gameObject);
        }

        void Start()
        {
            // Starting point for the first FPS window.
            _OldTime = Time.realtimeSinceStartup;

            SetSetting ();
        }

        void Update ()
        {
            
            // FPS
            if (IsOn (ContentId.Fps)) {
                _Frame++;
                var now = Time.realtimeSinceStartup;
                var diff_time = now - _OldTime;
                // Averages over windows of at least Interval seconds of real time, unaffected by
                // timeScale: 31 frames over 0.52 s shows FPS:59.62.
                if (diff_time >= Interval) {
                    _FrameRate = _Frame / diff_time;
                    _TextFps.text = string.Format ("FPS:{0:f2}", _FrameRate);
                    _OldTime = now;
                    _Frame = 0;
                }
            } else {
                // Clearing the text hides the counter while the toggle is off.
                _TextFps.text = string.Empty;
            }
            
            // MEMO：カメラを取得してない場合の無効化対応
            if (_Canvas.worldCamera == null)
                _Canvas.worldCamera = Camera.main;
        }

        /// <summary>
        /// Opening the menu sets timeScale to 0, pausing scaled time; closing it restores 1, not
        /// any earlier value.
        /// </summary>
        public void OnTapMenu()
        {
            if (_UI.activeSelf)
            {
                Time.timeScale = 1;
                _UI.SetActive(false);
            }
            else
            {
                Time.timeScale = 0;
                _UI.SetActive(true);
            }
        }

        public void OnGUI()
        {
            if(!_UI.activeSelf)
                return;

            var scre = new Vector2(Screen.width, Screen.height);
            var base_scre = new Vector2(640, 1136);
            var scale = new Vector2(scre.x / base_scre.x, scre.y / base_scre.y);
            // Scales IMGUI from a 640x1136 layout to the screen: 1080x1920 gives a scale of
            // (1.6875, about 1.69), so rows keep their proportions.
            GUIUtility.ScaleAroundPivot(scale, Vector2.zero);

            var state = new GUIStyleState ();
            var style = new GUIStyle ();
            state.textColor = Color.white;
            style.fontSize = 30;
            style.normal = state;

            var pos = new Vector2(60, 150);
            var size = new Vector2(500, 40);
            foreach (var kvp in _DebugSetting) {
                // A nameless entry leaves a blank row.
                if (string.IsNullOrEmpty(kvp.Name))
                {
                    pos.y += size.y;
                    continue;
                }

                var value = kvp.GetText(kvp.Value);
                // The value text sits 300 units right of the button, on the same 40-unit row.
                GUI.Label(new Rect(new Vector2(pos.x + 300, pos.y), size), value, style);
                if (GUI.Button (new Rect (pos, size), kvp.Name, style)) {
                    // Cycles through 0..MaxValue-1; with the default MaxValue of 2, each tap flips
                    // between 0 and 1.
                    kvp.Value = (kvp.Value + 1) % kvp.MaxValue;
                    
                    // The change is only raised when the subject has subscribers.
                    if(kvp.StreamChangeValue.HasObservers)
                        kvp.StreamChangeValue?.OnNext(kvp.Value);
                }
                pos.y += size.y;
            }
            
            // Resets the matrix so later IMGUI drawing is not scaled.
            GUI.matrix = Matrix4x4.identity;
            
        }
    }
}
