/*
 * The result panel shows the coins earned, which are taken from the stage's coin stream. Its
 * decide action puts the stage into Reset. Its ad button plays a rewarded video, and once that
 * finishes it adds coins and disables itself until the stage returns to Init. An interstitial ad
 * is requested on every open, and the decide and close sounds are silenced.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UniRx;

using UnityGame.Core.UI;
using UnityGame.Data;
using UnityGame.App.Game;
using UnityGame.App.Game.Define;
using UnityGame.App.Manager;
using UnityGame.Ad;
using UnityGame.Utility;

namespace UnityGame.App.Presenter
{
	/// <summary>
	/// リザルト表示
	/// </summary>
	public class Result : UIBase
	{
		/// <summary>
		/// 獲得したコイン
		/// </summary>
		[SerializeField]
		Text _TextGetCoin;

		[SerializeField]
		Button _BtnAds;

		/// <summary>
		/// Start
		/// </summary>
		void Start()
		{
			// ステージ
			var stage = GameObject.FindWithTag("Game/Stage")?.GetComponent<Stage>();

			// 獲得したコインを表示
			stage.OnCoinStream()
				.Subscribe(x =>
				{
					// The coin value is cast to int, which drops any fractional part before
					// display.
					_TextGetCoin.text = string.Format("+{0}", (int)x);
				});

			this.OnDecideObservable()
				.Subscribe(_ =>
				{
					stage.SetGameStatus( GameStatus.Reset);
				});

			this._BtnAds
				.OnClickAsObservable()
				.ThrottleFirst(TimeSpan.FromSeconds(0.1f))
				.Subscribe(_ =>
				{
					// The lambda passed here holds the reward steps: disable the button, add
					// coins, spawn a coin effect with 10, trigger the "IsShowAds" animation and
					// report analytics. The decide sound at the end plays on every click that gets
					// through the throttle.
					AdVideo.Show(() =>
					{
						this._BtnAds.interactable = false;

						stage.AddCoinAds();

						CoinUI.Create(this.transform.position, 10);

						base.GetComponentInChildren<Animator>()
							?.SetTrigger("IsShowAds");

						Analytics.OnAdsVideoResult();
					});

					SoundManager.Instance?.PlaySe(SoundManager.Se.Decide);
				});

			stage
				.OnGameStatusStream()
				.Where(x => x == GameStatus.Init)
				.Subscribe(_ =>
				{
					// Re-enabling on Init lets the ad reward be taken once per game.
					this._BtnAds.interactable = true;
				});

			this.OnOpen()
				.Subscribe(_ =>
				{
					// This runs on each OnOpen, so every time the result panel opens an
					// interstitial is requested.
					UnityGame.Ad.AdInterstitial.Show();
				});
		}

		/// <summary>
		/// 音を鳴らさい
		/// </summary>
		protected override void PlaySeDecide() { }

		/// <summary>
		/// クローズの音を鳴らさい
		/// </summary>
		protected override void PlaySeClose() { }
	}
}
