using UniRx;
using UnityEngine;

namespace UnityGame.App.Game.Cache
{

    /// <summary>
    /// キャッシュクラス
    ///
    /// 非同期的に読み込むだけ
    /// オブジェクトが勝手に消えて
    /// キャッシュに入ります
    /// </summary>
    public class Cache : MonoBehaviour
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public Cache()
        {
        }

        /// <summary>
        /// スタート
        /// </summary>
        void Start()
        {
            // 1秒後に消す
            UniRx.Observable.ReturnUnit().DelayFrame(60).Subscribe(_ => Destroy(gameObject));
        }
    }
}
