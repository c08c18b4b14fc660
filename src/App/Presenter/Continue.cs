/*
 * Runs a continue countdown popup. On open, a per-frame subscription drains a gauge over
 * _DataGame.ContinueSec seconds, plays a tick sound at each whole-second change, and calls
 * OnCancel once time runs out. Clicking the gauge stops that countdown and shows an ad video. The
 * callback passed to AdVideo.Show closes the popup, sets the stage to Continue and logs analytics.
 * The shared disposable holds the countdown subscription, so the click handler and the close
 * handler can both stop it. The close and cancel SE overrides do nothing; the cancel stream plays
 * the Close SE itself.
 */
using System;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using UnityEngine.UI;
using UnityGame.App.Game;
using UnityGame.App.Game.Define;
using UnityGame.App.Manager;
using UnityGame.Core.UI;
using UnityGame.Data;
using Analytics = UnityGame.App.Game.Analytics;
using AdVideo = UnityGame.Ad.AdVideo;

namespace UnityGame.App.Presenter
{
    /// <summary>
    /// コンティニュー
    /// </summary>
    public class Continue : UIBase
    {
        /// <summary>
        /// ゲームデータ
        /// </summary>
        [SerializeField]
        private DataGame _DataGame;

        /// <summary>
        /// ゲージ画像
        /// </summary>
        [SerializeField]
        private Image _ImageGauge;

        /// <summary>
        /// 初期化
        /// </summary>
        private void Start() {
            // ステージ
            var stage = GameObject.FindWithTag("Game/Stage")?.GetComponent<Stage>();

            // 更新ハンドル
            IDisposable disposable = null;

            // クリックストリーム
            _ImageGauge.GetComponent<Button>().OnClickAsObservable()
                .ThrottleFirst(TimeSpan.FromSeconds(0.1f))
                .Subscribe(_ => {
                    // イベント停止
                    disposable?.Dispose();
                    // Clearing the handle means the close handler's null-conditional Dispose has
                    // nothing left to stop after a click has already ended the countdown.
                    disposable = null;

                    // 広告動画再生
                    AdVideo.Show(() => {
                        // 閉じる
                        Close();

                        // 状態設定
                        stage.SetGameStatus(GameStatus.Continue);

                        // 解析
                        Analytics.OnAdsVideoContinue();
                    });
                });

            // オープンストリーム
            OnOpen().Subscribe(_ => {
                    // Refill the gauge on every open, because an earlier run may have left it
                    // partly drained.
                    _ImageGauge.fillAmount = 1.0f;

                    // コンティニュー時間を設定
                    var timer = _DataGame.ContinueSec;

                    // Seeding old with the rounded-up full time stops the first frames from
                    // ticking. With ContinueSec 5, old is 5, and the first tick comes when the
                    // timer falls to 4 or below.
                    var old = Mathf.CeilToInt(timer);

                    // ハンドル
                    disposable = this.UpdateAsObservable()
                        .Subscribe(__ => {
                            // タイマー更新
                            timer = Mathf.Max(0, timer - Time.deltaTime);

                            // ゲージ更新
                            _ImageGauge.fillAmount = timer / _DataGame.ContinueSec;
                            
                            // 時間になったらキャンセル
                            if (timer <= 0) {
                                // The timer is clamped at 0 by Mathf.Max, so this condition stays
                                // true on every later frame while the subscription is alive.
                                OnCancel();
                            }
                            
                            // 秒数の音
                            var cnt = Mathf.CeilToInt(timer);
                            // Only a change in the rounded-up second counts as a tick, not every
                            // frame.
                            if (cnt != old) {
                                // Remember the new whole second so the same second sounds only
                                // once.
                                old = cnt;
                                // With 5 seconds, ticks play at 4, 3, 2 and 1. The change to 0 is
                                // recorded but stays silent, because the expiry is handled by
                                // OnCancel instead.
                                if (cnt > 0) {
                                    // SE
                                    SoundManager.Instance?.PlaySe(SoundManager.Se.RetryTime);
                                }
                            }
                        });
                    
                    // SE
                    SoundManager.Instance?.PlaySe(SoundManager.Se.RetryTime);
                });

            // クローズストリーム
            OnClose().Subscribe(_ => {
                    // キャンセル
                    disposable?.Dispose();
                });

            // OnCancelストリーム
            OnCancelObservable().Subscribe(_ => {
                    // SE
                    SoundManager.Instance?.PlaySe(SoundManager.Se.Close);
                });
        }

        /// <summary>
        /// 閉じる時のSEプレイ
        /// </summary>
        protected override void PlaySeClose() {
            // nop
        }
        
        /// <summary>
        /// キャンセル時のSEプレイ
        /// </summary>
        protected override void PlaySeCancel() {
            // nop
        }
    }
}
