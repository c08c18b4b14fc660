/*
 * Shows the saved coin total in this object's Text, subscribing to SaveManager's coin stream. A
 * rise counts up with a delayed tween; a drop or no change is shown at once. A per-frame check
 * pulses the _Coin transform whenever the shown number grows.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityGame.App.Manager;
using UniRx;
using UniRx.Triggers;

using System;

namespace UnityGame.App
{
	/// <summary>
	/// コイン表示.
	/// </summary>
	public class CoinPresenter : MonoBehaviour
	{
		[SerializeField] private Transform _Coin;

		// Use this for initialization
		void Start()
		{
			var text = GetComponent<Text>();

			// イージング.
			var uniqueId = -1;
			var valueCurrent = SaveManager.Instance.Coin;
			var valueTarget = valueCurrent;

			// コイン.
			SaveManager.Instance.StreamCoin
				.Subscribe(x => 
				{
					// Cancelling with the completion callback forced runs the old tween's
					// onComplete first, which snaps the display to the previous target. That is
					// why valueTarget is only overwritten after this call.
					LeanTween.cancel(uniqueId, true);

					valueTarget = x;

					if (valueTarget > valueCurrent)
					{
						// Example: coins go from 100 to 150. After a 0.5 second delay the text
						// counts 100 up to 150 over 0.5 seconds, rounding each step up with
						// CeilToInt.
						uniqueId = LeanTween
							.value(valueCurrent, valueTarget, 0.5f)
							.setDelay(0.5f)
							.setOnUpdate(
								(float v) => 
								{
									valueCurrent = Mathf.CeilToInt(v);

									text.text = string.Format("{0}", valueCurrent);
								}
							)
							.setOnComplete(
								() => 
								{
									valueCurrent = valueTarget;

									text.text = string.Format("{0}", valueCurrent);
								}
							)
							.uniqueId;
					}
					else if (valueTarget <= valueCurrent)
					{
						valueCurrent = valueTarget;

						text.text = string.Format("{0}", x);
					}
				})
				.AddTo(this);

			var scale = 1.0f;
			var old = valueCurrent;

			// 更新監視.
			this.UpdateAsObservable()
				.Subscribe(_ =>
				{
					// Each frame in which the shown value grew resets scale to 1.2. During a
					// count-up the icon therefore stays enlarged, then shrinks back over 0.2
					// seconds at one unit per second.
					if (valueCurrent > old)
					{
						scale = 1.2f;
					}
					old = valueCurrent;
				});

			// スケール演出,
			this.UpdateAsObservable()
				.Where(_ => scale > 1.0f)
				.Subscribe(_ => 
				{
					scale = Mathf.Max(scale - Time.deltaTime, 1.0f);
					_Coin.localScale = Vector3.one * scale;
				});
		}
	}
}
