/*
 * Shows this object's image only while at least one saved achievement has the Done status. It
 * checks at Start and again each time the object is enabled.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityGame.App.Manager;
using UnityGame.Core;
using UnityGame.Data;
using UniRx;
using UniRx.Triggers;

namespace UnityGame.App.Presenter
{
	/// <summary>
	/// 実績受取可能バッジ.
	/// </summary>
	public class AchievementBadge : MonoBehaviour
	{
		// Use this for initialization
		void Start()
		{
            var image = this.gameObject.GetImage();

            var save = SaveManager.Instance;

            // 状態更新.
            var refresh = new UnityAction(() => 
            {
                image.enabled = save.Game.Acievements.Any(x => x.Status == AchievementStatus.Done);
            });

            // 表示時に更新.
            this.OnEnableAsObservable().Subscribe(_ => 
            {
                // The subscription is made in Start, which runs after the first OnEnable, so that
                // first showing is covered by the direct refresh call below.
                refresh();
            });

            // 現在の状態で再生.
            refresh();
		}
	}
}
