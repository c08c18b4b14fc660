/*
 * Road pooler whose GetPrefab loads the Game/CurveS prefab from Resources, so pooled roads come
 * from that prefab.
 */
using UnityEngine;
using UnityGame.App.Game;
using UnityGame.Data;
using UnityGame.Utility;

namespace UnityGame.App.Game.Pooler {
/// <summary>カーブSの管理</summary>
public class RoadCurveSPooler : Pooler<Road, RoadInfo> {
	protected override GameObject GetPrefab(){
		return Resources.Load<GameObject>("Game/CurveS");
	}
}

} // namespace UnityGame.App.Game.Pooler
