/*
 * Pooler for Post with PostInfo, whose GetPrefab loads the Game/Post prefab from Resources on each
 * call.
 */
using UnityEngine;

using UnityGame.App.Game;
using UnityGame.Data;
using UnityGame.Utility;

namespace UnityGame.App.Game.Pooler {
/// <summary>ポストの管理</summary>
public class PostPooler : Pooler<Post, PostInfo> {
	protected override GameObject GetPrefab(){
		return Resources.Load<GameObject>("Game/Post");
	}
}

} // namespace UnityGame.App.Game.Pooler
