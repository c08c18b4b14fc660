/*
 * The shared result screen opens one frame after the stage reports Gameover and shows the last
 * posted score and the saved high score. It then opens either the Continue screen or the Result
 * screen. A continue is offered only while the number of game overs since the last Init is within
 * ContinueMaxNum, the score reaches ContinueScore, and the ad stream last reported true. The
 * screen closes on Reset or Continue.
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
	public class ResultCommon : UIBase
	{
		/// <summary>
		/// ゲームデータ
		/// </summary>
		[SerializeField]
		DataGame _DataGame;

		/// <summary>
		/// 現在のスコアを表示
		/// </summary>
		[SerializeField]
		Text _TextScore;
		/// <summary>
		/// 自分が持っているスコアを表示
		/// </summary>
		[SerializeField]
		Text _TextHighScore;

		/// <summary>
		/// オープンしてからクローズしまで
		/// </summary>
		protected override float AnimSec { get { return 0.15f; } }

		/// <summary>
		/// Start
		/// </summary>
		void Start()
		{
			// ステージ
			var stage = GameObject.FindWithTag( "Game/Stage")?.GetComponent<Stage>();

			// ゲームオーバーの監視
			stage
				.OnGameStatusStream()
				.Where(x => x == GameStatus.Gameover)
				.DelayFrame( 1)
				.Subscribe(_ =>
				{
					// DelayFrame(1) opens the panel on the frame after Gameover, rather than
					// during the status change.
					Open();
				});

			// 初期化されたら継続カウントをクリア
			var continueCount = 0;
			stage
				.OnGameStatusStream()
				.Where( x => x == GameStatus.Init)
				.Subscribe( _ =>
				{
					// Only Init clears the count and a Continue does not, so the continue limit
					// applies across a whole game.
					continueCount = 0;
				});

			// ポスト時
			var score = 0;
			// The score keeps the most recent posted value, and it stays 0 if nothing has been
			// posted since Start.
			stage
				.OnPostStream()
				.Subscribe(x => score = x);

			var isAds = false;
			// オープン時
			this.OnPreOpen()
				.Subscribe(_ =>
				{
					_TextScore.text = string.Format("{0}", score);
					_TextHighScore.text = string.Format("{0}", SaveManager.Instance.Score);

					// Each pre-open adds one. With ContinueMaxNum 1, the first game over gives a
					// count of 1 and can offer a continue, while the second gives 2 and goes
					// straight to Result.
					continueCount++;
					// コンティニュー表示の判定
					if ( continueCount <= _DataGame.ContinueMaxNum && score >= _DataGame.ContinueScore && isAds)
					{
						// If the Continue screen is cancelled, its cancel callback opens Result,
						// so both routes end on the Result screen.
						UIManager.Instance.Show(typeof(Continue).Name, null)
							.SetCancel(() =>UIManager.Instance.Show(typeof(Result).Name, null));	
					}
					else
					{
						UIManager.Instance.Show(typeof(Result).Name, null);
					}
				});

			// リセットの監視
			stage
				.OnGameStatusStream()
				.Where(x => x == GameStatus.Reset || x == GameStatus.Continue)
				.Subscribe(_ =>
				{
					Close();
				});

			// isAds stays false when OnStream returns null, and then a continue is never offered.
			AdVideo.OnStream()
				?.Subscribe(x => isAds = x);
		}

		/// <summary>
		/// クローズの音を鳴らさい
		/// </summary>
		protected override void PlaySeClose() { }
	}
}
