/*
 * Road pooler whose GetPrefab loads the Game/CurveL prefab from Resources, so pooled roads come
 * from that prefab.
 */
using UnityEngine;
using UnityGame.App.Game;
using UnityGame.Data;
using UnityGame.Utility;

namespace UnityGame.App.Game.Pooler {
/// <summary>カーブLの管理</summary>
public class RoadCurveLPooler : Pooler<Road, RoadInfo> {
	protected override GameObject GetPrefab(){
		return Resources.Load<GameObject>("Game/CurveL");
	}
}

} // namespace UnityGame.App.Game.Pooler
