/*
 * Sets up the game scene. Init records the first-boot flag and clears it. Start attaches the
 * tutorial component to the player when the stage enters the Game status while the saved
 * IsTutorial flag is false, and then shows the banner ad.
 */
using System;
using System.Linq;
using UnityEngine;
using UniRx;
using UnityGame.Ad;
using UnityGame.App.Game;
using UnityGame.App.Game.Define;
using UnityGame.App.Game.Player;
using UnityGame.App.Manager;

namespace UnityGame.App.Scene
{
    /// <summary>
    /// ゲーム
    /// </summary>
    public class Game : Base
    {
        protected override void Init()
        {
            base.Init();

            // 起動フラグを操作する
            Config.IsFirstBoot = SaveManager.Instance.Config.IsFirstBoot;
            // The saved value is copied into Config before it is cleared and saved, so this
            // session still sees a first boot while later launches do not.
            SaveManager.Instance.Config.IsFirstBoot = false;
            SaveManager.Instance.Save();
        }

        /// <summary>
        /// Start.
        /// </summary>
        private void Start()
        {
            // Both objects are found by tag, so the scene needs objects tagged Player and
            // Game/Stage.
            var player = GameObject.FindWithTag("Player");
            var stage = GameObject.FindWithTag("Game/Stage").GetComponent<Stage>();

            // チュートリアルの起動（初回かつメイン時起動）
            stage.OnGameStatusStream()
                // 初回かどうか
                .Where(_ => !SaveManager.Instance.Config.IsTutorial)
                // メイン時
                .Where(x => x == GameStatus.Game)
                .Subscribe(_ =>
                {
                    // NOTE:
                    // 要素追加はチュートリアルロジックの実装を奇麗に分けられなかった際に
                    // 処理順調整のため行うのでおすすめしない手法。
                    // 基本は最初からAttachしておきActiveを切り替える方法が良い
                    player.AddComponent<UnityGame.App.Game.Player.Tutorial>();
                });
            
            // 広告開始（バナー）
            AdBanner.Show();
        }
    }
}
