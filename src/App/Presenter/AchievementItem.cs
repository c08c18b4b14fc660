/*
 * Renders one achievement row from Data and its matching saved record. It wires the row's action
 * button for skipping or claiming and rebuilds the row whenever the parent Achievement screen
 * signals a refresh. Each rebuild disposes the previous button subscription, so only one click
 * handler is ever live. On Start the row also plays a staggered pop-in tween.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UniRx;
using UniRx.Triggers;
using UnityGame.App.Game;
using UnityGame.App.Manager;
using UnityGame.Core;
using UnityGame.Data;
using UnityGame.Utility;

namespace UnityGame.App.Presenter
{
	/// <summary>
	/// 実績状態.
	/// </summary>
	public class AchievementItem : MonoBehaviour
	{
		[SerializeField] private DataAchievement _Data;

		[SerializeField] private Image _ImageBg;
		[SerializeField] private Text _TextId;
		[SerializeField] private Text _TextCommnet;
		[SerializeField] private Slider _SliderGauge;
		[SerializeField] private Text _TextProgress;
		[SerializeField] private Text _TextRewardCoin;
        [SerializeField] private Text _TextSkipCoin;

		[SerializeField] private GameObject[] _Actions;
		[SerializeField] private Sprite[] _SpritesBg;

		public int No { get; set; }

		public AchievementParam Data { get; set; }

        public int DelayNo { get; set; }

		void Start()
		{
            var achievement = GetComponentInParent<Scene.Achievement>();

            // Holds the current button subscription, so the next refresh can drop it before wiring
            // a new one.
            IDisposable dispose = null;

            // The placeholder assignment lets the real lambda below refer to refresh itself; C#
            // would otherwise reject using the variable inside its own initializer.
            var refresh = new UnityAction(() => {});

            refresh = new UnityAction(() => 
            {
                if (dispose != null)
                {
                    dispose.Dispose();
                }

                dispose = null;
                // A row with no saved record for its ID is shown as locked. It uses background
                // sprite 1 and the Achievement5 text, with the gauge and reward hidden.
                var save = SaveManager.Instance.Game.Acievements.FirstOrDefault(x => x.ID == Data.ID);

            _TextId.text = string.Format("{0}", No);
            _Actions.ToList().ForEach(x => x.gameObject.SetActive(false));
            _SliderGauge.gameObject.SetActive(save != null);
            _TextRewardCoin.transform.parent.gameObject.SetActive(save != null);

            if (save == null)
            {
                _ImageBg.sprite = _SpritesBg[1];
                _TextCommnet.text = TextData.Get("Achievement5");
            }
            else
            {
                // The status enum value indexes the background sprites, so _SpritesBg needs an
                // entry for every status.
                _ImageBg.sprite = _SpritesBg[(int)save.Status];
                // The text key is the condition type plus one, and {n} in the text becomes
                // Data.Amount.
                _TextCommnet.text = TextData.Get(string.Format("Achievement_Conditions{0}", (int)Data.Type + 1));
                _TextCommnet.text = _TextCommnet.text.Replace("{n}", string.Format("{0}", Data.Amount));

                int amountNum;
                int count;
                // Score conditions are one-off goals shown as 0/1 or 1/1; e.g. Count 3 displays
                // "1/1". Other types show the real tally, e.g. Amount 10 and Count 4 display
                // "4/10" with the gauge at 0.4.
                switch (Data.Type)
                {
                    case AchievementConditions.ScoreJust:
                    case AchievementConditions.ScoreNoPerfect:
                    case AchievementConditions.Score1Play:
                        amountNum = 1;
                        count = save.Count > 0 ? 1 : 0;
                        break;
                    default:
                        amountNum = Data.Amount;
                        count = save.Count;
                        break;
                }

                // Skip cost grows with each skip already made: with base 100, coefficient 50 and
                // SkipCount 2 it is 200.
                var skipCoin = _Data.SkipCostBase + _Data.SkipCostCoefficient * SaveManager.Instance.Game.SkipCount;

                _TextProgress.text = string.Format("{0}/{1}", count, amountNum);
                // A zero amount leaves the gauge empty instead of dividing by zero.
                _SliderGauge.value = amountNum > 0 ? (float)count / (float)amountNum : 0.0f;
                _TextRewardCoin.text = string.Format("+{0}", Data.RewardCoin);
                _TextSkipCoin.text = string.Format("{0}", skipCoin);

                // All actions were hidden above; only the one matching the status is shown, so
                // _Actions needs an entry for every status.
                _Actions[(int)save.Status].SetActive(true);

                if (save.Status == AchievementStatus.LockSkip)
                {
                    // ThrottleFirst drops repeat taps within 0.1 seconds, and taps are ignored
                    // while coins are below the cost. skipCoin is fixed at refresh time. A skip
                    // spends the coins, which updates the coin stream. It also raises SkipCount,
                    // so later skips cost more, and then marks the record Skipped and saves.
                    dispose = _Actions[(int)save.Status].GetComponentInChildren<Button>().OnClickAsObservable()
                        .ThrottleFirst(TimeSpan.FromSeconds(0.1f))
                        .Where(_ => SaveManager.Instance.Coin >= skipCoin)
                        .Subscribe(_ => 
                                 {
                            SaveManager.Instance.Coin -= skipCoin;
                            SaveManager.Instance.Game.SkipCount++;
                            save.Status = AchievementStatus.Skipped;
                            achievement.Skipped();

                            SaveManager.Instance.Save();
                            SoundManager.Instance?.PlaySe(SoundManager.Se.Decide);

                            Analytics.OnAchieveSkip(No);
                        })
                        .AddTo(this);
                }
                else if (save.Status == AchievementStatus.Done)
                {
                    // The status becomes Complete before refresh runs, so the rebuild disposes
                    // this subscription and shows the Complete action. CoinUI then spawns its
                    // coins at that action's position, because save.Status has already changed.
                    dispose = _Actions[(int)save.Status].GetComponentInChildren<Button>().OnClickAsObservable()
                        .ThrottleFirst(TimeSpan.FromSeconds(0.1f))
                        .Subscribe(_ => 
                        {
                            // コイン付与.
                            SaveManager.Instance.Coin += Data.RewardCoin;

                            // ステータス更新.
                            save.Status = AchievementStatus.Complete;
                            SaveManager.Instance.Save();
                            refresh?.Invoke();

                            // コイン演出.
                            CoinUI.Create(_Actions[(int)save.Status].transform.position, 10);

                            Analytics.OnAchieveClaim(No);
                        })
                        .AddTo(this);
                }
                }
            });

            refresh?.Invoke();


            // Refreshes when the parent screen asks, e.g. after another row's skip calls Skipped
            // on it.
            achievement.OnRefreshStream().Subscribe(_ =>
            {
                refresh?.Invoke();
            })
            .AddTo(this);

            this.OnDisableAsObservable().Subscribe(_ =>
            {
                // Stops this row's tweens so a disabled row does not keep animating.
                LeanTween.cancel(gameObject);
            });

            // 初期値を設定しちらつきを抑える.
            var canvasGroup = GetComponent<CanvasGroup>();

            // Rows pop in one after another: DelayNo 3 waits 0.3 seconds, grows to 1.1 over 0.2
            // seconds, then settles to 1.0 over 0.1 seconds.
            LeanTween.scale(this.gameObject, Vector3.one * 1.1f, 0.2f)
                .setDelay(DelayNo * 0.1f)
                .setOnStart(() =>
                {
                    canvasGroup.alpha = 1.0f;
                })
                .setOnComplete(() =>
                {
                    // scale縮小へ移行.
                    LeanTween.scale(gameObject, Vector3.one * 1.0f, 0.1f);
                });

            // Set after creating the tween but before any frame is drawn, so the row stays
            // invisible and tiny until its delay ends and setOnStart shows it.
            canvasGroup.alpha = 0.0f;
            transform.localScale = Vector3.one * 0.01f;
        }
	}
}
