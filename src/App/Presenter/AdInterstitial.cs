/*
 * Counts game overs and shows an interstitial ad once the count reaches the configured interval,
 * but only if PopupCount is non-zero.
 */
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using UnityGame.App.Manager;
using UnityGame.Core;
using UnityGame.Data;
using UnityGame.App.Game.Define;

namespace UnityGame.App.Presenter
{
	/// <summary>
	/// インタースティシャル.
	/// </summary>
	public class AdInterstitial : MonoBehaviour
	{
		[SerializeField] private DataSystem _DataSystem;
		// Use this for initialization
		void Start()
		{
			GameController.Instance.StreamStatus
			.Where(x => x == GameStatus.Gameover)
			.Subscribe(_ => 
			{
				var save = SaveManager.Instance;

				save.Game.Ad.InterstitialCount++;

				// 初回広告表示済みかつ指定回数以上経過を条件に広告表示.
				if (save.Game.Ad.PopupCount != 0 && save.Game.Ad.InterstitialCount >= _DataSystem.AdInterstitialInterval)
				{
					// Resets the counter and saves before showing, so the next interstitial needs
					// another full interval; with an interval of 3 that is three more game overs.
					save.Game.Ad.InterstitialCount = 0;

					save.Save();

					UnityGame.Ad.AdInterstitial.Show();
				}
			});
		}
	}
}
