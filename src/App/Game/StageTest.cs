using UnityEngine;
using UniRx;
using UnityEngine.SceneManagement;

namespace UnityGame.App.Game
{
    /// <summary>
    /// ステージ生成用クラスの派生
    /// テスト用の追加処理を記載する
    /// </summary>
#if UNITY_EDITOR || DEVELOPMENT_BUILD
    public class StageTest : Stage
#else
    public class StageTest : Stage 
#endif
	{
        
    }
}
