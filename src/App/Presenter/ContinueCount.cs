/*
 * Opens a 3-second countdown whenever the stage reports Continue status. Each frame it subtracts
 * the frame time and shows the rounded-up seconds left. At zero it stops its own update
 * subscription, returns the stage to Game status and closes.
 */
using System;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using UnityEngine.UI;
using UnityGame.App.Game;
using UnityGame.App.Game.Define;
using UnityGame.Core.UI;

namespace UnityGame.App.Presenter
{
    /// <summary>
    /// コンティニューカウント
    /// </summary>
    public class ContinueCount : UIBase
    {
        /// <summary>
        /// カウント秒数
        /// </summary>
        private const float CountSec = 3;

        /// <summary>
        /// テキスト
        /// </summary>
        [SerializeField]
        private Text _Text;

        /// <summary>
        /// 初期化
        /// </summary>
        private void Start() {
            // ステージ
            var stage = GameObject.FindWithTag("Game/Stage")?.GetComponent<Stage>();

            // 状態更新ストリーム
            stage.OnGameStatusStream().Where(x => x == GameStatus.Continue).Subscribe(_ => {
                    // Each Continue status starts a new countdown run through OnOpen.
                    Open();
                });

            // オープンストリーム
            OnOpen().Subscribe(_ => {
                    // 残り秒数
                    var timer = CountSec;

                    // The handle is declared before it is assigned so the lambda can dispose its
                    // own subscription.
                    IDisposable disp = null;
                    disp = this.UpdateAsObservable().Subscribe(__ => {
                        timer -= Time.deltaTime;
                        // A remaining time of 2.4 shows "3". The last frame, at or just below
                        // zero, shows "0".
                        _Text.text = $"{Mathf.CeilToInt(timer)}";
                        if (timer <= 0) {
                            disp.Dispose();
                            // Disposing first means no further frame runs this block after the
                            // status change and Close.
                            stage.SetGameStatus(GameStatus.Game);
                            Close();
                        }
                    });
                });
        }
    }
}
