/*
 * Road pooler whose GetPrefab loads the Game/CurvePoint prefab from Resources, so pooled roads
 * come from that prefab.
 */
using UnityEngine;
using UnityGame.App.Game;
using UnityGame.Data;
using UnityGame.Utility;

namespace UnityGame.App.Game.Pooler {
/// <summary>カーブ用のポイントの管理</summary>
public class RoadCurvePointPooler : Pooler<Road, RoadInfo> {
	protected override GameObject GetPrefab(){
		return Resources.Load<GameObject>("Game/CurvePoint");
	}
}

} // namespace UnityGame.App.Game.Pooler
