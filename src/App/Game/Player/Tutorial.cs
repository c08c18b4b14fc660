/*
 * Coroutine that walks a first-time player through one curve, pushing UI prompts to the HUD's
 * Tutorial presenter through a shared status property. It waits for a valid curve point ahead,
 * then for the player to pass its start side. Next, it pauses time whenever the tap is not held,
 * until the car crosses the curve's exit side. It then pauses again until release, and finally
 * sets the config's tutorial flag.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using UniRx.Triggers;
using UnityGame.App.Manager;
using UnityGame.App.Presenter;
using UnityGame.Data;

namespace UnityGame.App.Game.Player {

/// <summary>チュートリアルの進行</summary>
public class Tutorial : MonoBehaviour {
	public enum UIStatus {
		None,
		TapAndHold,
		KeepHolding,
		ReleaseNow,
		Completed
	}

	void Start() {
		StartCoroutine(Process());
	}

	IEnumerator Process() {
		var prov = GetComponent<Provider>();
		var stage = GameObject.FindWithTag("Game/Stage").GetComponent<Stage>();

		RoadInfo curvePoint = null;
		Vector3 startDir = Vector3.zero;
		Vector3 endDir = Vector3.zero;
		bool isNext = false;

		var statusStream = new ReactiveProperty<UIStatus>();
		var goHud = GameObject.FindWithTag("UI/Hud");
		goHud.GetComponentInChildren<UnityGame.App.Presenter.Tutorial>().GetComponent<UnityGame.App.Presenter.Tutorial>().Set(statusStream);

		//----------
		// カーブポイントまで移動する
		yield return this
			.transform
			.ObserveEveryValueChanged(x => x.position)
			.Select(x => curvePoint = stage.GetValidCurvePointNearest(transform.position))
			.Where(x => x != null)
			.Do(x => curvePoint = x)
			.Take(1)
			.ToYieldInstruction<RoadInfo>()
			.AddTo(this);

		// カーブポイントの方向
		startDir = (curvePoint.Object.transform.rotation * curvePoint.Road.StartQuat) * Vector2.up;
		// Start and end directions are the road's local start and end rotations applied to the
		// point's world rotation, turning up into facing vectors.
		endDir = (curvePoint.Object.transform.rotation * curvePoint.Road.EndQuat) * Vector2.up;

		//----------
		// 経路の開始地点に移動する
		yield return this
			.transform
			.ObserveEveryValueChanged(x => x.position)
			.Where(x => Vector2.Dot(startDir, x - curvePoint.Object.transform.position) > 0.1f)
			.Take(1)
			.ToYieldInstruction()
			.AddTo(this);

		//----------
		// 長押しを促す
		statusStream.Value = UIStatus.TapAndHold;

		//----------		
		// 経路に入るまで加速
		isNext = false;
		var disposable = this
			.UpdateAsObservable()
			.Subscribe(x => {
				// 最初の方向と逆らってるなら次に移れる
				if (Vector2.Dot(endDir, this.transform.position - curvePoint.Object.transform.position) >= 0){
					isNext = true;
				} else {
					if (prov.IsTapHold){
						Time.timeScale = 1;
						statusStream.Value = UIStatus.None;

					// 経路に入るまで時間を止める
					} else {
						// Update callbacks still run at timeScale 0, so pressing again is noticed
						// and restores time.
						Time.timeScale = 0;

						// 丁度時間が止まるとき文字を点滅
						if (statusStream.Value == UIStatus.None){
							statusStream.Value = UIStatus.KeepHolding;
						}
					}
				}
			});

		yield return new WaitUntil(() => isNext);
		// Disposing stops this loop from changing timeScale after the release prompt.
		disposable.Dispose();

		//----------
		// リリースを促す
		statusStream.Value = UIStatus.ReleaseNow;
		Time.timeScale = 0;

		//----------
		// 離れるまで時間を止める
		yield return this
			.UpdateAsObservable()
			.Where(a => prov.IsTapHold == false)
			.Take(1)
			.ToYieldInstruction();
		Time.timeScale = 1;
		statusStream.Value = UIStatus.Completed;

		//----------
		SaveManager.Instance.Config.IsTutorial = true;
	}
}

} // namespace UnityGame.App.Game.Player
