/*
 * Each frame keeps the player sprite turned to the Provider's angle, layered just above the
 * current road, and mirrored by a shadow sprite.
 */
using System;
using UnityEngine;
using UnityEngine.Assertions;
using UniRx;
using UniRx.Triggers;
using UnityGame.Data;

namespace UnityGame.App.Game.Player {
/// <summary>影を生成する</summary>
public class Renderer : MonoBehaviour {
	[SerializeField] private SpriteRenderer _RendererBody;
	[SerializeField] private SpriteRenderer _RendererShadow;

	void Start() {
		SpriteRenderer srRoad = null;

		//----------
		// 情報の取得
		var prov = GetComponent<Provider>();
		var offsetShadow = _RendererShadow.transform.localPosition;

		//----------
		// 向きを合わせる
		this
			.UpdateAsObservable()
			.Subscribe(_ => _RendererBody.transform.parent.rotation = prov.AngleQuat);
		//----------

		prov
			.OnRoadInfoStream
			.Where(x => x != null)
			.Subscribe(x => srRoad = x.Renderer);

		this
			.UpdateAsObservable()
			.Where(_ => srRoad != null)
			.Where(_ => _RendererBody.sortingOrder != srRoad.sortingOrder + 5)
			.Subscribe(_ => {
				// Body sits 5 and shadow 4 above the road's order, so the shadow draws between
				// road and body; for example, road 10 gives 15 and 14.
				_RendererBody.sortingOrder = srRoad.sortingOrder + 5;
				_RendererShadow.sortingOrder = srRoad.sortingOrder + 4;
			});

		//----------
		// 影を生成する
		this
			.UpdateAsObservable()
			.Subscribe(_ => {
				_RendererShadow.sprite = _RendererBody.sprite;
				// Undoing the shadow's world rotation keeps its offset pointing the same way on
				// screen as the body turns.
				_RendererShadow.transform.localPosition = Quaternion.Inverse(_RendererShadow.transform.rotation) * offsetShadow;
			});
	}
}

} // namespace UnityGame.App.Game.Player
