/*
 * Moves the game camera between three modes driven by stage and player events. In Follow it copies
 * the player's x and y; a level-up switches to Levelup, where it follows while zooming by the
 * player's level-up curve; a Continue status switches to an easing catch-up that lasts until the
 * next Game status. A game over plays a short shake tween whatever the mode.
 */
using UnityEngine;
using UniRx;
using UniRx.Triggers;
using System;
using UnityGame.Core;
using UnityGame.App.Game.Player;

namespace UnityGame.App.Game
{
    /// <summary>
    /// カメラクライアント
    /// </summary>
    public class Camera : MonoBehaviour
    {
        /// <summary>
        /// カメラのVec動作
        /// </summary>
        private enum Mode
        {
            /// <summary>
            /// 追跡
            /// </summary>
            Follow,
            /// <summary>
            /// Lv更新
            /// </summary>
            Levelup,
            /// <summary>
            /// 続行開始(カメラをゆっくり)
            /// </summary>
            Continue,
        }

        /// <summary>
        /// レベル更新時のズームアウト
        /// </summary>
        const float LevelupZoomoutSize = 1.0f;
        
        /// <summary>
        /// 開始
        /// </summary>
        void Start()
        {
            // 動作様式
            var mode = Mode.Follow;

            // プレイヤーを得る
            var playerObj = GameObject.FindWithTag("Player");
            var rigid = playerObj?.GetComponent<Rigidbody2D>();

            // ObserveEveryValueChanged emits only on frames where the rigidbody position changed,
            // so the level-up timer below advances only while the player moves.
            var position = rigid?.ObserveEveryValueChanged(x => x.position);

            var stage = GameObject.FindWithTag("Game/Stage")?.GetComponent<Stage>();

            // 追従
            playerObj.transform.ObserveEveryValueChanged(x => x.position).Where(_ => mode == Mode.Follow).Subscribe(x =>
            {
                transform.SetPositionX(x.x);
                transform.SetPositionY(x.y);
            });

            // レベルアップ開始
            var camera = UnityEngine.Camera.main;
            // Captured once in Start; every level-up zoom is relative to it and restores it on
            // finish.
            var defaultSize = camera.orthographicSize;
            var prov = playerObj?.GetComponent<Player.Provider>();
            var levelupTimer = 0f;
            // A level-up arriving in Levelup or Continue mode is ignored.
            stage.OnLevelupStream().Where(x => x).Where(_ => mode == Mode.Follow).Subscribe(_ =>
            {
                mode = Mode.Levelup;
                levelupTimer = 0;
            });
            // レベルアップの間
            position.Where(_ => mode == Mode.Levelup).Subscribe(x =>
            {
                levelupTimer += Time.deltaTime;
                transform.SetPositionX(x.x);
                transform.SetPositionY(x.y);
                // The curve output minus 1 is added to the default size; e.g. default 5 and a
                // curve value of 1.3 give size 5.3, and a value of 1 leaves the default.
                camera.orthographicSize = defaultSize + (prov.Data.LevelupSpeedCurve.Evaluate(levelupTimer / prov.Data.LevelupTime) - 1.0f) * LevelupZoomoutSize;
                // 終了
                if (levelupTimer > prov.Data.LevelupTime)
                {
                    UnityEngine.Camera.main.orthographicSize = defaultSize;
                    mode = Mode.Follow;
                }
            });
            // お助け開始
            stage.OnGameStatusStream().Where(x => x == Define.GameStatus.Continue).Subscribe(_ =>
            {
                mode = Mode.Continue;
            });
            // ゲーム開始
            stage.OnGameStatusStream().Where(x => x == Define.GameStatus.Game).Subscribe(_ =>
            {
                mode = Mode.Follow;
            });

            // お助け
            this.UpdateAsObservable().Where(_ => mode == Mode.Continue).Subscribe(_ =>
            {
                // Each frame the camera covers 10% of the remaining gap, e.g. a 2 unit gap moves
                // it 0.2, so it closes in gradually.
                var diff = (rigid.position - (Vector2)transform.position) * 0.1f;
                transform.AddPositionX(diff.x);
                transform.AddPositionY(diff.y);
            });
            // ゲームオーパー
            stage.OnGameStatusStream().Where(x => x == Define.GameStatus.Gameover).Subscribe(_ =>
            {
                // Vector3.one also shifts z by 0.1 in the tween target.
                LeanTween.move(gameObject, transform.position + Vector3.one * 0.1f, 0.1f).setEaseShake();
            });
        }
    }
}
