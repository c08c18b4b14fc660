/*
 * Shared hub on the player object: other player components read its speed and angles, and publish
 * or subscribe to its drift, perfect-turn, effect, road-info and curve-point streams. Dir,
 * Velocity and AngleQuat all rotate about z by AngleDegree + AngleCurveDegree. For example, 30 +
 * 60 turns up (0,1) into (-1,0), and Velocity scales that by Speed. The game-status stream comes
 * from the Stage on the Game/Stage object, and a Reset status clears the angles, drift, road info
 * and curve point.
 */
using System;
using UnityEngine;
using UnityEngine.Assertions;
using UniRx;
using UnityGame.Data;

namespace UnityGame.App.Game.Player {
/// <summary>必要な値の提供を行う</summary>
public class Provider : MonoBehaviour {
	/// <summary>
	/// Data yields null when this field is unassigned.
	/// </summary>
	[SerializeField] DataPlayer _DataPlayer;
	[SerializeField] private DataGame _DataGame;

	//----------

	public ReactiveProperty<bool> _DriftStream = new ReactiveProperty<bool>();
	/// <summary>
	/// Unlike the ReactiveProperty streams, a Subject forwards every call, repeated values
	/// included, and replays nothing to late subscribers, so each SetPerfectTurn counts once in the
	/// combo.
	/// </summary>
	public Subject<bool> _PerfectTurnStream = new Subject<bool>();
	public ReactiveProperty<bool> _PerfectTurnEffectStream = new ReactiveProperty<bool>();
	/// <summary>
	/// As a ReactiveProperty, it hands its current road to each new subscriber and skips repeats of
	/// the same value.
	/// </summary>
	private ReactiveProperty<RoadInfo> _RoadInfoStream = new ReactiveProperty<RoadInfo>();
	private Subject<RoadInfo> _CurvePointStream = new Subject<RoadInfo>();

	private IObservable<Define.GameStatus> _GameStatusStream;

	void Start() {
		//----------
		// リセット
		this.OnGameStatusStream()
			.Where(x => x == Define.GameStatus.Reset)
			.Subscribe(_ => {
				this.AngleDegree = this.AngleCurveDegree = 0.0f;
				this._DriftStream.Value = false;
				this._RoadInfoStream.Value = null;
				// Curve-point subscribers receive null on reset and must allow for it.
				this._CurvePointStream.OnNext(null);
			});
	}

	//----------

	/// <summary>速さ</summary>
	public float Speed { get; set; }
	/// <summary>角度</summary>
	public float AngleDegree { get; set; }
	/// <summary>カーブ時の角度</summary>
	public float AngleCurveDegree { get; set; }

	/// <summary>プレイヤーデータの取得</summary>
	public DataPlayer.PlayerData Data { get { return _DataPlayer == null ? null : _DataPlayer.Data; } }

	/// <summary>ゲームデータの取得</summary>
	public DataGame DataGame { get { return _DataGame; } }

	/// <summary>向いている方向</summary>
	public Vector2 Dir { get { return Quaternion.Euler(0, 0, AngleDegree + AngleCurveDegree) * Vector2.up; } }

	/// <summary>方向と速さ</summary>
	public Vector2 Velocity { get { return Quaternion.Euler(0, 0, AngleDegree + AngleCurveDegree) * Vector2.up * Speed; } }

	/// <summary>角度</summary>
	public Quaternion AngleQuat { get { return Quaternion.Euler(0, 0, AngleDegree + AngleCurveDegree); } }

	//----------
	// ドリフト判定

	/// <summary>ドリフトの終了・開始を送る</summary>
	public void SetDrift(bool flag) { _DriftStream.Value = flag; }

	/// <summary>ドリフトの終了・開始を受け取る</summary>
	public IObservable<bool> OnDriftStream { get { return _DriftStream; } }

	/// <summary>パーフェクトドリフトかどうかを送る</summary>
	public void SetPerfectTurn(bool flag) { if (_PerfectTurnStream == null) return; _PerfectTurnStream.OnNext(flag); }

	/// <summary>パーフェクトドリフトかどうかを受け取る</summary>
	public IObservable<bool> OnPerfectTurnStream { get { return _PerfectTurnStream; } }

	/// <summary>パーフェクトドリフトかどうかを送る</summary>
	public void SetPerfectTurnEffect(bool flag) { _PerfectTurnEffectStream.Value = flag; }

	/// <summary>パーフェクトドリフトかどうかを受け取る</summary>
	public IObservable<bool> OnPerfectTurnEffectStream { get { return _PerfectTurnEffectStream; } }

	//----------
	// ドリフト判定

	/// <summary>ロード情報を送る</summary>
	public void SetRoadInfo(RoadInfo info) { _RoadInfoStream.Value = info; }

	/// <summary>ロード情報を受け取る</summary>
	public IObservable<RoadInfo> OnRoadInfoStream { get { return _RoadInfoStream; } }

	/// <summary>カーブポイントを送る</summary>
	public void SetCurvePoint(RoadInfo info) { _CurvePointStream.OnNext(info); }

	/// <summary>カーブポイントを受け取る</summary>
	public IObservable<RoadInfo> OnCurvePointStream { get { return _CurvePointStream; } }

	/// <summary>ゲームのステータスを受け取る</summary>
	public IObservable<Define.GameStatus> OnGameStatusStream() {
		// Looked up once on the first call and then cached, so the Game/Stage object must exist by
		// then.
		return _GameStatusStream ?? (_GameStatusStream = GameObject.FindWithTag("Game/Stage").GetComponent<Stage>().OnGameStatusStream());
	}

	/// <summary>タップしているか</summary>
	public bool IsTapHold { get; set; }
}

} // namespace UnityGame.App.Game.Player
