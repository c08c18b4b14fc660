/*
 * Sets the main camera's background colour by the player's level: an Init game status snaps it
 * back to the level 1 colour, and each higher level reported by the player's road info fades it to
 * that level's colour.
 */
using System.Linq;
using UniRx;
using UnityEngine;
using UnityGame.App.Game.Player;
using UnityGame.Data;

namespace UnityGame.App.Game
{
    /// <summary>
    /// 背景の色を変えるクラス
    /// </summary>
    public class BgColorChanger : MonoBehaviour
    {
        /// <summary>
        /// レベルの設定
        /// </summary>
        [SerializeField]
        private DataLevel _DataLevel;

        /// <summary>
        /// 開始
        /// </summary>
        void Start()
        {
            var stage = GameObject.FindWithTag("Game/Stage")?.GetComponent<Stage>();

            var prov = GameObject.FindWithTag("Player")?.GetComponent<Player.Provider>();

            var camera = UnityEngine.Camera.main;

            // lv only rises between Inits, so a road info reporting the same or a lower level
            // never triggers a fade.
            var lv = 1;
            // 初期化
            stage.OnGameStatusStream().Where(x => x == Define.GameStatus.Init).Subscribe(_ =>
            {
                lv = 1;
                camera.backgroundColor = _DataLevel.Levels.FirstOrDefault(x => x.Lv == lv).BgColor;
            });
            // レベル変化
            prov.OnRoadInfoStream
                .Where(x => x != null && x.Level != null && x.Level.Lv > lv)
                .Subscribe(x =>
                {
                    lv = x.Level.Lv;
                    // Tweens from the current colour over one second, so a new level arriving
                    // mid-fade starts from wherever the previous fade had reached.
                    LeanTween.value(gameObject, color =>
                    {
                        camera.backgroundColor = color;
                    }, camera.backgroundColor, x.Level.BgColor, 1);
                });
        }
    }
}
