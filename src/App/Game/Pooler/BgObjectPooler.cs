/*
 * Pooler for BgObject with BgObjectInfo, whose GetPrefab loads the Game/BgObject prefab from
 * Resources on each call.
 */
using UnityEngine;
using UnityGame.Data;
using UnityGame.Utility;

namespace UnityGame.App.Game.Pooler {
/// <summary>背景の管理</summary>
public class BgObjectPooler : Pooler<BgObject, BgObjectInfo> {
	protected override GameObject GetPrefab(){
		return Resources.Load<GameObject>("Game/BgObject");
	}
}

} // namespace UnityGame.App.Game.Pooler
