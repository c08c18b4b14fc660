/*
 * Road pooler whose GetPrefab loads the Game/Straight prefab from Resources, so pooled roads come
 * from that prefab.
 */
using UnityEngine;
using UnityGame.App.Game;
using UnityGame.Data;
using UnityGame.Utility;

namespace UnityGame.App.Game.Pooler {
/// <summary>直線の管理</summary>
public class RoadStraightPooler : Pooler<Road, RoadInfo> {
	protected override GameObject GetPrefab(){
		return Resources.Load<GameObject>("Game/Straight");
	}
}

} // namespace UnityGame.App.Game.Pooler
