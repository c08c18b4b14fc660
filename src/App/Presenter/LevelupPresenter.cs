/*
 * Shows or hides _Root to follow the stage's level-up stream, and plays the ShiftStage SE whenever
 * that stream emits true. When _IsAdjustRotation is set, it also turns this object to match the
 * player's road orientation on each road info update.
 */
using UniRx;
using UnityEngine;
using UnityGame.App.Game;
using UnityGame.App.Game.Define;
using UnityGame.App.Game.Player;
using UnityGame.App.Manager;

namespace UnityGame.App.Presenter
{
    /// <summary>
    /// レベル出現演出
    /// </summary>
    public class LevelupPresenter : MonoBehaviour
    {
        /// <summary>
        /// ルート
        /// </summary>
        [SerializeField]
        private GameObject _Root;

        /// <summary>
        /// 回転調整
        /// </summary>
        [SerializeField]
        private bool _IsAdjustRotation;

        /// <summary>
        /// 初期化
        /// </summary>
        private void Start() {
            // ステージ
            var stage = GameObject.FindWithTag("Game/Stage")?.GetComponent<Stage>();

            // レベルアップ
            stage.OnLevelupStream().Subscribe(x => {
                    // Each value on the stream sets visibility directly: true shows the root,
                    // false hides it.
                    _Root.SetActive(x);
                });

            // 初期化
            _Root.SetActive(false);

            // 回転更新
            if (_IsAdjustRotation) {
                // Rotation following is set up only when a Player-tagged object with a Provider
                // exists; otherwise it is skipped.
                var player = GameObject.FindWithTag("Player")?.GetComponent<Provider>();
                if (player != null) {
                    player.OnRoadInfoStream.Subscribe(x => {
                            // The road's quaternion is turned a further 90 degrees about Z. Null
                            // road info resets the rotation to identity.
                            transform.rotation = x != null ? x.Quat * Quaternion.Euler(0, 0, 90) : Quaternion.identity;
                        });
                }
            }

            // SE
            stage.OnLevelupStream().Where(x => x).Subscribe(x => {
                // SE
                SoundManager.Instance.PlaySe(SoundManager.Se.ShiftStage);
            });
        }
    }
}
