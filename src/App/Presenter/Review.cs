/*
 * A two-step review prompt opens one frame after Start. The first popup asks a two-button
 * question. "No" replaces it with a one-button message, and "Yes" replaces it with a second
 * two-button popup whose confirm action opens the store review page. The rectangle ad is hidden
 * while the first popup is shown and is shown again when any follow-up button is pressed.
 */
using System;

using UnityEngine;

using UnityEngine.Events;
using UnityEngine.UI;

using UnityGame.Core.UI;
using UnityGame.Utility;
using UnityGame.App.Manager;
using UnityGame.Ad;
using UniRx;

namespace UnityGame.App.Presenter
{
    /// <summary>
    /// レビュー表示
    /// </summary>
    public class Review : ActionBase
    {
        void Start()
        {
            // DelayFrame(1) postpones the popup to the next frame instead of opening it inside
            // Start.
            Observable.Return(Unit.Default)
                .DelayFrame(1)
                .Subscribe(_ =>
                {
                    ShowReview();
                });
        }

        /// <summary>
        /// レビュー表示
        /// </summary>
        void ShowReview()
        {
            // This helper shows the rectangle ad when passed true and hides it when passed false.
            UnityAction<bool> callback = (isShow) =>
            {
                if (isShow)
                {
                    AdRectangle.Show();
                }
                else
                {
                    AdRectangle.Hide();
                }
            };

            var param = MessagePopup.GetParamTwo(TextData.Get("Review1"), "Common_No", "Common_Yes");
            param.Callback0 = () =>
            {
                // Setting IsContinue before MessagePopup checks it stops the popup from closing
                // itself. The next frame then shows a new param in the same popup.
                param.IsContinue = true;
                NextFrameAction(() =>
                {
                    // This assigns the captured local, so later callbacks refer to the new param
                    // object.
                    param = MessagePopup.GetParamOne(TextData.Get("Review3"));
                    param.Callback0 = () =>
                    {
                        callback(true);
                    };
                    UIManager.Instance.Show(typeof(MessagePopup).Name, new PopupParam().SetParam(param));
                });
            };
            param.Callback1 = () =>
            {
                param.IsContinue = true;
                NextFrameAction(() =>
                {
                    param = MessagePopup.GetParamTwo(TextData.Get("Review2"), "Review2_No", "Review2_Yes");
                    param.Callback0 = () =>
                    {
                        callback(true);
                    };
                    param.Callback1 = () =>
                    {
                        // The literal "APP_STORE_ID" is passed unchanged as the store identifier.
                        Plugins.ShowReviewPage("APP_STORE_ID");
                        callback(true);
                    };
                    UIManager.Instance.Show(typeof(MessagePopup).Name, new PopupParam().SetParam(param));
                });
            };
            UIManager.Instance.Show(typeof(MessagePopup).Name, new PopupParam().SetParam(param));
            // Runs right after the first popup is requested, hiding the rectangle ad while the
            // prompt is up.
            callback?.Invoke(false);
        }
    }
}
