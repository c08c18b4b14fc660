/*
 * Builds one button per stage entry each time the popup opens, cloning the template beside it and
 * activating the clone. Clicking a button writes its list index back into the popup param and
 * closes the popup, which is how StagePromotion learns the choice.
 */
using System.Collections.Generic;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using UnityGame.App.Game;
using UnityGame.Core.UI;

namespace UnityGame.App.Presenter
{
    public class PromotionUI : UIBase
    {
        [SerializeField]
        GameObject _OriginalItem;

        /// <summary>
        /// Buttons of the last opening, removed when the popup opens again.
        /// </summary>
        List<GameObject> _Items = new List<GameObject>();

        void Start()
        {
            // 入力されたステージ情報ごとにボタンを表示する
            OnOpen()
            .Subscribe(_ =>
                {
                    var list = _PopupParam.GetParam<List<StagePromotion.SetData>>();
                    _Items.ForEach(Destroy);
                    _Items.Clear();
                    list.ForEach(x =>
                    {
                        // IndexOf matches by reference, so an entry listed twice gives the first
                        // index to both buttons.
                        var index = list.IndexOf(x);

                        // Cloning under the template's parent keeps each button in the same layout
                        // container.
                        var item = Instantiate(_OriginalItem, _OriginalItem.transform.parent);
                        _Items.Add(item);
                        item.SetActive(true);
                        item.GetComponentInChildren<Text>().text = x.Name;

                        // 押したらステージを設定して閉じる
                        item.GetComponentInChildren<Button>().OnClickAsObservable()
                            .Subscribe(__ =>
                            {
                                _PopupParam.SetParam(index);
                                Close();
                            });
                    });
                });
        }
    }
}
