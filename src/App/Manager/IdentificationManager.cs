/*
 * Hands out sequential integer IDs, and resets the counter each time GameController reports the
 * Init status.
 */
using UniRx;
using UnityEngine;
using UnityGame.App.Game.Define;

namespace UnityGame.App.Manager
{
    /// <summary>
    /// 識別システム.
    /// </summary>
    [DisallowMultipleComponent]
    public class IdentificationManager : MonoBehaviour, IID
    {
        private int Id;

        void Start()
        {
            GameController.Instance.StreamStatus
                .Where(s => s == GameStatus.Init)
                .Subscribe(_ => Id = 0);
        }

        /// <summary>
        /// ユニークなIDを取得.
        /// </summary>
        /// <returns>The I.</returns>
        public int GetID()
        {
            // Pre-increment means the first ID after a reset is 1, then 2, 3 and so on.
            return ++Id;
        }
    }
}
