/*
 * Shows a consecutive "perfect" counter over the player. Each true from the Provider's
 * OnPerfectTurnStream adds one to the count, and each false resets it to zero and hides the text.
 * While the count is positive, the text pops in with a scale bounce and then fades out.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using UnityGame.App.Game.Player;
using UnityGame.App.Manager;
using UnityGame.Core;
using UnityGame.Data;
using UnityGame.Utility;

namespace UnityGame.App.Presenter
{
	/// <summary>
	/// パーフェクト表示
	/// </summary>
	public class PerfectPresenter : MonoBehaviour
	{
		/// <summary>
		/// ゲームデータ
		/// </summary>
		[SerializeField]
		DataGame _DataGame;

		void Start()
		{
			// Both strings may contain "{n}", which is replaced with the current count.
			var NomalChar = TextData.Get("Game_Perfect");
			var FeverChar = TextData.Get("Game_PerfectFever");

			var text = this.GetComponentInChildren<Text>();
			var rect = this.gameObject.GetRectTransform();
			text.enabled = false;

			var comboCount = 0;
			GameObject.FindWithTag("Player").GetComponent<Provider>()
				.OnPerfectTurnStream
				.Subscribe(x =>
				{
					if (x)
						comboCount++;
					else
						comboCount = 0;

					if (comboCount <= 0)
					{
						text.enabled = false;
						return;
					}

					text.enabled = true;

					// With FeverStartNum 5, counts 1 to 4 use the normal text and counts from 5 up
					// use the fever text.
					text.text = (comboCount >= _DataGame.FeverStartNum) ? FeverChar : NomalChar;
					text.text = text.text.Replace("{n}", string.Format("{0}", comboCount));

					// Cancelling the running tweens first lets a new perfect restart the animation
					// instead of overlapping a fade still in progress.
					LeanTween.cancel(this.gameObject);
					LeanTween.alphaText(rect, 1f, 0f);
					LeanTween.scale(this.gameObject, Vector3.one * 1.2f, 0.1f);
					LeanTween.scale(this.gameObject, Vector3.one, 0.2f).setDelay(0.1f);
					LeanTween.alphaText(rect, 0f, 0.3f).setDelay(1f);
				});

		}
	}
}
