/*
 * Builds the login bonus UI and opens it once a day. It waits for a network time value and checks
 * it on the first frame where the game is not playing. If that date's year, month or day differs
 * from the saved last-claim ticks, it stores the new ticks and opens. A saved tick value of 0
 * means year 1, so it always differs. Because Take(1) runs before the date check, a matching date
 * means this instance never opens. On open it creates one item per bonus entry, marks each as
 * claimed, current or pending from the saved count, then animates the claim button. Claiming
 * grants the current reward, advances the count with wraparound, saves and plays a sound.
 */
using System;
using System.Linq;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using UnityGame.App.Game;
using UnityGame.App.Game.Define;
using UnityGame.App.Manager;
using UnityGame.Core;
using UnityGame.Core.UI;
using UnityGame.Data;
using UnityGame.Utility;
using Analytics = UnityGame.App.Game.Analytics;

namespace UnityGame.App.Presenter
{
    /// <summary>
    /// ログインボーナス
    /// </summary>
    public class Loginbonus : UIBase
    {
        /// <summary>
        /// ログインボーナスデータ
        /// </summary>
        [SerializeField]
        private DataLoginbonus _DataLoginbonus;

        /// <summary>
        /// スキンデータ
        /// </summary>
        [SerializeField]
        private DataSkin _DataSkin;

        /// <summary>
        /// UIプレハブ
        /// </summary>
        [SerializeField]
        private GameObject _PrefabUI;

        /// <summary>
        /// アイテムプレハブ小
        /// </summary>
        [SerializeField]
        private GameObject _PrefabItemS;

        /// <summary>
        /// アイテムプレハブ大
        /// </summary>
        [SerializeField]
        private GameObject _PrefabItemL;

        /// <summary>
        /// アイテムプレハブスキン
        /// </summary>
        [SerializeField]
        private GameObject _PrefabItemSkin;

        /// <summary>
        /// 初期化
        /// </summary>
        private void Start() {
            // セーブ
            var save = SaveManager.Instance;

            // UI生成
            var ui = Instantiate(_PrefabUI, this._UI.transform);

            // リストBG取得
            var listBg = ui.FindEx("DailyBonusList");

            // クレイム取得
            var claim = ui.FindEx("ButtonClaim");

            // ディレイ番号
            var delayNo = 0;

            // 現在のログインボーナス
            DataLoginbonus.LoginbonusParam current = null;

            // スキン取得
            var skin = _DataSkin.Skins.FirstOrDefault(x =>
                x.Type == SkinConditions.Loginbonus && !save.Game.Skins.Any(y => y.ID == x.ID));

            // ステージ
            var stage = GameObject.FindWithTag("Game/Stage")?.GetComponent<Stage>();

            // 一つ前の年月日
            var dateTimePrev = new DateTime(SaveManager.Instance.Game.LoginbonusTicks);

            // 今年月日
            var dateTImeCurrent = System.DateTime.MinValue;

            // 再生中
            var isPlaying = false;

            // 現在地のコイン位置
            Transform currentCoin = null;

            // DateTimeストリーム
            GameObject.FindWithTag("DateTime").GetComponent<IObservableEx<UnityGame.Utility.GetTimeFromNICT.DateTime>>().OnStream()
                .Where(x => x != null)
                .Where(x => x.Status == GetTimeFromNICT.WWWStatus.OK)
                .Subscribe(x => { dateTImeCurrent = x.NowDate; });

            // ゲーム初期化ストリーム
            stage.OnGameStatusStream()
                .Where(x => x == GameStatus.Init)
                .Subscribe(_ => { isPlaying = false; });

            // ゲーム中ストリーム
            stage.OnGameStatusStream()
                .Where(x => x == GameStatus.Game)
                .Subscribe(_ => { isPlaying = true; });

            // 登場ストリーム
            this.UpdateAsObservable()
                .Where(_ => !isPlaying && dateTImeCurrent != System.DateTime.MinValue)
                .Take(1)
                .Where(_ => dateTimePrev.Year != dateTImeCurrent.Year ||
                            dateTimePrev.Month != dateTImeCurrent.Month ||
                            dateTimePrev.Day != dateTImeCurrent.Day)
                .Subscribe(_ => {
                    // ログインボーナスチックを更新
                    SaveManager.Instance.Game.LoginbonusTicks = dateTImeCurrent.Ticks;

                    // オープン
                    Open();
                });

            // オープンストリーム
            OnOpen().Subscribe(_ => {
                    // アイテム設定
                    Enumerable.Range(0, _DataLoginbonus.Loginbonus.Count).ToList().ForEach(x => {
                        // All entries but the last use the small prefab. The last uses the skin
                        // prefab when an unowned login-bonus skin exists, otherwise the large one.
                        // With 7 entries, indices 0 to 5 are small and index 6 is large or skin.
                        LoginbonusItem item = null;
                        if (x < _DataLoginbonus.Loginbonus.Count - 1) {
                            // 最終を除く
                            item = Instantiate(_PrefabItemS, listBg.transform).GetComponent<LoginbonusItem>();
                        }
                        else {
                            // 最終
                            if (skin != null) {
                                // スキン
                                item = Instantiate(_PrefabItemSkin, listBg.transform).GetComponent<LoginbonusItem>();
                            }
                            else {
                                // コイン
                                item = Instantiate(_PrefabItemL, listBg.transform).GetComponent<LoginbonusItem>();
                            }
                        }

                        // Day is 1-based, so index 0 shows day 1.
                        item.Day = x + 1;
                        item.Data = _DataLoginbonus.Loginbonus[x];
                        // When a skin is available, the last entry's table data is replaced by a
                        // Skin reward. Its Amount carries the skin ID rather than a quantity.
                        if (x == _DataLoginbonus.Loginbonus.Count - 1 && skin != null) {
                            item.Data = new DataLoginbonus.LoginbonusParam {
                                Type = DataLoginbonus.Kind.Skin,
                                Amount = skin.ID
                            };
                        }

                        // Each item gets the next delay slot, so items pop in 0.1 seconds apart.
                        // After the loop, delayNo equals the item count.
                        item.DelayNo = delayNo++;

                        // タイプ設定
                        if (save.Game.LoginbonusCount == x) {
                            // The index equal to the saved count is today's reward. A count of 2
                            // makes the third item (day 3) current.
                            item.ShowType = LoginbonusItem.ShowTypeDef.ReceivedCurrent;
                            // The claim handler reads this reward and this coin position, so they
                            // must be captured here.
                            current = item.Data;
                            currentCoin = item.transform.Find("Coin");
                        }
                        else if (x < save.Game.LoginbonusCount) {
                            // Indices below the saved count were claimed on earlier days.
                            item.ShowType = LoginbonusItem.ShowTypeDef.Received;
                        }
                        else {
                            // Later indices are still to come.
                            item.ShowType = LoginbonusItem.ShowTypeDef.NotReceived;
                        }
                    });

                    // クレイムアニメーション
                    LeanTween.scale(claim, Vector3.one * 1.1f, 0.2f).setDelay(delayNo * 0.1f).setOnStart(() => {
                            // The claim button is only activated when its tween starts, after
                            // every item's delay. With 7 items that is 0.7 seconds.
                            claim.SetActive(true);
                        })
                        .setOnComplete(() => { LeanTween.scale(claim, Vector3.one * 1.0f, 0.1f); });
                    // The tween is delayed, so this tiny scale and the hidden state set here are
                    // what it starts from.
                    claim.transform.localScale = Vector3.one * 0.01f;
                    claim.SetActive(false);

                    // クレイムストリーム
                    claim.GetButton().OnClickAsObservable()
                        .ThrottleFirst(TimeSpan.FromSeconds(0.1f))
                        .Subscribe(_ => {
                            // 分類
                            switch (current.Type) {
                                // A coin reward adds its amount to the saved coins, spawns a coin
                                // effect at the current item's Coin child, and closes at once.
                                case DataLoginbonus.Kind.Coin:
                                    save.Coin += current.Amount;

                                    // コイン生成
                                    CoinUI.Create(currentCoin.position, 10);

                                    // クローズ
                                    Close();

                                    break;

                                // A skin reward is granted only if the ID is not already owned. It
                                // then becomes the selected skin, and the SkinUnlock popup is
                                // shown with Close as its close action. If the skin is already
                                // owned, nothing is granted and this branch does not close the
                                // popup.
                                case DataLoginbonus.Kind.Skin:
                                    // 所持していない
                                    if (save.Game.Skins.All(x => x.ID != current.Amount)) {
                                        // The skin is added as owned with a count of 1 and Done
                                        // status.
                                        save.Game.Skins.Add(new SaveManager.SkinData {
                                            ID = current.Amount,
                                            Count = 1,
                                            Status = SkinStatus.Done
                                        });

                                        // スキン番号
                                        save.Game.SkinNo = current.Amount;
                                        
                                        // スキン解放演出
                                        UIManager.Instance.Show(nameof(SkinUnlock),
                                                new UnityGame.Core.UI.PopupParam().SetParam(current.Amount))
                                            .SetClose(Close);
                                        
                                        // 解析
                                        Analytics.OnSkinDaily();
                                    }

                                    break;
                            }

                            // クレイム回数を加算
                            save.Game.LoginbonusCount++;

                            // 上限
                            if (save.Game.LoginbonusCount >= _DataLoginbonus.Loginbonus.Count) {
                                // The count wraps after the last entry. With 7 entries, reaching 7
                                // resets it to 0, so the next claim is day 1 again.
                                save.Game.LoginbonusCount = 0;
                            }

                            // セーブ
                            save.Save();

                            // SE
                            SoundManager.Instance?.PlaySe(SoundManager.Se.Decide);
                        });

                    // クローズストリーム
                    OnClose().Subscribe(__ => { Destroy(ui); });
                });
        }
    }
}
