/*
 * Shows one day cell of the login bonus. The creator sets Day, Data, DelayNo and ShowType right
 * after instantiation, so they are in place before Start reads them. Start picks the background,
 * day label, check mark, and either the amount text or a skin thumbnail. It then makes the current
 * cell blink and pops the cell in after its delay slot. Disabling the object cancels its tweens.
 */
using System.Linq;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using UnityEngine.UI;
using UnityGame.App.Manager;
using UnityGame.Data;
using UnityGame.Utility;

namespace UnityGame.App.Presenter
{
    /// <summary>
    /// ログインボーナス項目
    /// </summary>
    public class LoginbonusItem : MonoBehaviour
    {
        /// <summary>
        /// 表示タイプ定義
        /// </summary>
        public enum ShowTypeDef
        {
            /// <summary>
            /// 未受領
            /// </summary>
            NotReceived,
            
            /// <summary>
            /// 受領済み
            /// </summary>
            Received,
            
            /// <summary>
            /// 受領済み現在遷移値
            /// </summary>
            ReceivedCurrent,
        }
        
        /// <summary>
        /// スキンデータ
        /// </summary>
        [SerializeField]
        private DataSkin _DataSkin;

        /// <summary>
        /// 背景OFF
        /// </summary>
        [SerializeField]
        private Sprite _SpriteBgOff;

        /// <summary>
        /// 背景ON
        /// </summary>
        [SerializeField]
        private Sprite _SpriteBgOn;

        /// <summary>
        /// テキスト日数
        /// </summary>
        [SerializeField]
        private Text _TextDay;

        /// <summary>
        /// テキスト数量
        /// </summary>
        [SerializeField]
        private Text _TextAmount;

        /// <summary>
        /// 画像チェック
        /// </summary>
        [SerializeField]
        private Image _ImageCheck;

        /// <summary>
        /// 画像スキン
        /// </summary>
        [SerializeField]
        private Image _ImageSkin;

        /// <summary>
        /// 日数
        /// </summary>
        public int Day { get; set; }

        /// <summary>
        /// データ
        /// </summary>
        public DataLoginbonus.LoginbonusParam Data { get; set; }

        /// <summary>
        /// ディレイ番号
        /// </summary>
        public int DelayNo { get; set; } = 0;

        /// <summary>
        /// 表示タイプ
        /// </summary>
        public ShowTypeDef ShowType { get; set; }

        /// <summary>
        /// 初期化
        /// </summary>
        private void Start() {
            // The cell's own Image is used both as the background sprite and for the blink colour.
            var bg = this.GetComponent<Image>();
            
            // 背景設定
            if (_SpriteBgOff != null && _SpriteBgOn != null) {
                // The background is swapped only when both sprites are assigned. Claimed cells and
                // the current cell use On; pending cells use Off.
                switch (ShowType) {
                    case ShowTypeDef.Received:
                    case ShowTypeDef.ReceivedCurrent:
                        bg.sprite = _SpriteBgOn;
                        break;
                    
                    case ShowTypeDef.NotReceived:
                        bg.sprite = _SpriteBgOff;
                        break;
                }
            }
            
            // 文言設定
            _TextDay.text = TextData.Get("LoginbonusItem1").Replace("{n}", $"{Day}");
            
            // 受領済み
            _ImageCheck.gameObject.SetActive(ShowType != ShowTypeDef.NotReceived);
            
            // 種類で分ける
            if (Data.Type == DataLoginbonus.Kind.Skin) {
                // Skin cells show a fixed label instead of an amount.
                _TextAmount.text = TextData.Get("LoginbonusItem2");

                // スキンサムネイル
                var skin = _DataSkin.Skins.FirstOrDefault(x => x.ID == Data.Amount);
                // The skin is looked up by the ID stored in Data.Amount, and its prefab is loaded
                // from Resources under Skin/ plus its Name. A missing prefab or component leaves
                // the sprite null.
                _ImageSkin.sprite =
                    Resources.Load<GameObject>($"Skin/{skin.Name}")?.GetComponent<PrefabSkin>()?.Thumbnail;
                // Size the image to the loaded thumbnail's own dimensions.
                _ImageSkin.SetNativeSize();
            }
            else {
                // Coin cells show the amount with a plus sign, so 50 shows "+50".
                _TextAmount.text = $"+{Data.Amount}";
            }
            
            // 現在地の点滅
            if (ShowType == ShowTypeDef.ReceivedCurrent) {
                // Fades the background between its current colour and dark grey every 0.4 seconds,
                // ping-ponging up to 9999 times, to mark today's cell.
                LeanTween.value(this.gameObject, bg.color, new Color(0.3f, 0.3f, 0.3f), 0.4f).setLoopPingPong(9999).setOnUpdateColor(
                    color => {
                        bg.color = color;
                    });
            }
            
            // 無効ストリーム
            this.OnDisableAsObservable().Subscribe(_ => {
                // Disabling the cell cancels every tween on this object, including the blink and
                // the pop-in.
                LeanTween.cancel(this.gameObject);
            });
            
            // アニメーション
            var cg = this.gameObject.AddComponent<CanvasGroup>();
            // The delay is DelayNo times 0.1 seconds, so cells appear in order. Each grows to 1.1
            // and then settles back to 1.0.
            LeanTween.scale(gameObject, Vector3.one * 1.1f, 0.2f).setDelay(DelayNo * 0.1f).setOnStart(()=> {
                // The cell becomes visible only when its delayed tween actually starts.
                cg.alpha = 1f;
            })
                .setOnComplete(() => { LeanTween.scale(this.gameObject, Vector3.one * 1.0f, 0.1f); });
            // This runs after scheduling, so the cell stays invisible through its delay.
            cg.alpha = 0f;
            // Starting from a tiny scale makes the delayed tween grow the cell into view.
            transform.localScale = Vector3.one * 0.01f;
        }
    }
}
