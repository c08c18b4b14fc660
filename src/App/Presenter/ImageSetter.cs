/*
 * Sets this object's Image sprite once in Awake from AppLanguage.Language. Japanese uses the ja
 * sprite. Generic and simplified Chinese share the cn sprite, traditional Chinese uses tw, and
 * every other language falls back to en.
 */
using UnityEngine;
using UnityGame.Core;

namespace UnityGame.App.Presenter
{
    /// <summary>
    /// 多言語画像出し分け
    /// </summary>
    public class ImageSetter : MonoBehaviour
    {
        /// <summary>
        /// スプライト
        /// </summary>
        [SerializeField]
        private Sprite _Sprite_ja;

        /// <summary>
        /// スプライト
        /// </summary>
        [SerializeField]
        private Sprite _Sprite_en;

        /// <summary>
        /// スプライト
        /// </summary>
        [SerializeField]
        private Sprite _Sprite_cn;

        /// <summary>
        /// スプライト
        /// </summary>
        [SerializeField]
        private Sprite _Sprite_tw;

        /// <summary> 起動時処理 </summary>
        private void Awake() {
            // 言語で判定
            switch (AppLanguage.Language) {
                // Awake runs before the first frame, so the localized sprite is in place before
                // anything is drawn.
                case SystemLanguage.Japanese:
                    gameObject.GetImage().sprite = _Sprite_ja;
                    break;
                // Unspecified Chinese is treated the same as simplified Chinese.
                case SystemLanguage.Chinese:
                    gameObject.GetImage().sprite = _Sprite_cn;
                    break;
                case SystemLanguage.ChineseSimplified:
                    gameObject.GetImage().sprite = _Sprite_cn;
                    break;
                case SystemLanguage.ChineseTraditional:
                    // Only traditional Chinese gets its own tw sprite.
                    gameObject.GetImage().sprite = _Sprite_tw;
                    break;
                // English and every language not listed above use the en sprite.
                default:
                    gameObject.GetImage().sprite = _Sprite_en;
                    break;
            }

        }
    }
}
