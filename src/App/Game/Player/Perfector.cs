/*
 * Decides whether each drift through a curve counts as a perfect turn, and drives the stage's
 * fever mode from the run of perfects. Trigger callbacks set two flags. isPerfecting rises when
 * the player touches a PerfectStart collider while drifting, and isOnEnd holds while the player is
 * inside a curve-end PerfectEnd collider. When the drift ends, these flags pick success or
 * failure, which is sent through the Provider.
 */
using UnityEngine;
using UniRx;
using UniRx.Triggers;
using UnityGame.Data;

namespace UnityGame.App.Game.Player {
/// <summary>パーフェクトドリフトの判定</summary>
public class Perfector : MonoBehaviour {
	void Start() {
		//----------
		// 状態取得
		var isDrift = false;
		var prov = GetComponent<Provider>();
		var stage = GameObject.FindWithTag("Game/Stage").GetComponent<Stage>();

		//----------
		// リセット
		var isPerfecting = false;
		var isOnEnd = false;
		var comboCount = 0;

		prov
			.OnGameStatusStream()
			.Where(x => x == Define.GameStatus.Gameover)
			.Subscribe(_ => {
				isDrift = false;
				isPerfecting = false;
				isOnEnd = false;
				// Emitting false here also reaches the combo subscriber below, which zeroes
				// comboCount.
				prov.SetPerfectTurn(false);
				prov.SetPerfectTurnEffect(false);
				stage.SetFever(false);
			})
			.AddTo(this);
		prov
			.OnDriftStream
			.Subscribe(x => isDrift = x);
			
		//----------
		// ドリフト開始判定
		this
			.OnTriggerEnter2DAsObservable()
			.Merge(this.OnTriggerStay2DAsObservable())
			.Where(x => x.CompareTag("Game/PerfectStart"))
			.Where(_ => isDrift)
			.Subscribe(_ => {
				isPerfecting = true;
				prov.SetPerfectTurnEffect(true);
			});

		//----------
		// ドリフト終了判定
		this
			.OnTriggerEnter2DAsObservable()
			.Where(x => x.CompareTag("Game/PerfectEnd"))
			.Select(x => x.GetComponentInParent<Road>())
			.Where(x => x != null)
			.Where(x => x.IsCurve() && x.IsCurveEnd())
			.Subscribe(_ => isOnEnd = true);

		// Cleared on exit, so only a release made while still inside the curve-end zone counts.
		this
			.OnTriggerExit2DAsObservable()
			.Where(x => x.CompareTag("Game/PerfectEnd"))
			.Select(x => x.GetComponentInParent<Road>())
			.Where(x => x != null)
			.Where(x => x.IsCurve() && x.IsCurveEnd())
			.Subscribe(_ => isOnEnd = false);

		//----------
		// パーフェクトを成功を送る
		prov
			.OnDriftStream
			.Where(x => x && !isPerfecting)
			.Subscribe(x => prov.SetPerfectTurnEffect(false));

		// The drift ended without ever hitting a PerfectStart trigger, so a plain failure is
		// reported.
		prov
			.OnDriftStream
			.Where(x => !x && !isPerfecting)
			.Subscribe(x => {
				prov.SetPerfectTurn(false);
				prov.SetPerfectTurnEffect(false);
			});

		prov
			.OnDriftStream
			.Where(x => !x && isPerfecting)
			.Subscribe(x => {
				isPerfecting = false;
				if (isOnEnd){
					prov.SetPerfectTurn(true);
				} else {
					prov.SetPerfectTurn(false);
					prov.SetPerfectTurnEffect(false);
				}
			});

		//----------
		// パーフェクトを失敗を送る
		this
			.OnTriggerExit2DAsObservable()
			.Where(x => x.CompareTag("Game/Road"))
			.Select(x => x.GetComponentInParent<Road>())
			.Where(x => x != null)
			.Where(x => x.IsCurve() && x.IsCurveEnd())
			.Where(_ => !isOnEnd && isPerfecting)
			.Subscribe(x => {
				// Passing the curve end without having reached the end zone aborts the attempt
				// before release.
				isPerfecting = false;
				prov.SetPerfectTurn(false);
				prov.SetPerfectTurnEffect(false);
			});

		//----------
		// ステージにパーフェクト数を送る
		prov
			.OnPerfectTurnStream
			.Subscribe(x => {
				if (x){
					comboCount++;
				} else {
					comboCount = 0;
				}

				// For example, with FeverStartNum 3, three successes in a row give combo 3 and
				// turn fever on; any false resets the combo to 0 and turns fever off.
				stage.SetFever(comboCount >= prov.DataGame.FeverStartNum);
			});
	}
}

} // namespace UnityGame.App.Game.Player
