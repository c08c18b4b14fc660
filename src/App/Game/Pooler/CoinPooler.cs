/*
 * Pooler for Coin with CoinInfo, whose GetPrefab loads the Game/Coin prefab from Resources on each
 * call.
 */
using UnityEngine;
using UnityGame.Data;
using UnityGame.Utility;

namespace UnityGame.App.Game.Pooler {
/// <summary>コインの管理</summary>
public class CoinPooler : Pooler<Coin, CoinInfo> {
	protected override GameObject GetPrefab(){
		return Resources.Load<GameObject>("Game/Coin");
	}
}

} // namespace UnityGame.App.Game.Pooler
