/*
 * Road pooler whose GetPrefab loads the Game/Levelup prefab from Resources, so pooled roads come
 * from that prefab.
 */
using UnityEngine;
using UnityGame.App.Game;
using UnityGame.Data;
using UnityGame.Utility;

namespace UnityGame.App.Game.Pooler {
/// <summary>レベルアップの管理</summary>
public class RoadLevelupPooler : Pooler<Road, RoadInfo> {
	protected override GameObject GetPrefab(){
		return Resources.Load<GameObject>("Game/Levelup");
	}
}

} // namespace UnityGame.App.Game.Pooler
