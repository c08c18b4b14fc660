/*
 * Shows one skin in the skin list and lets the player select it, buy it with coins, or unlock it
 * by watching reward videos. Start loads the thumbnail and builds a local refresh routine that
 * redraws the lock, selected and action-button state from the save data. It runs that routine once
 * and again on each RefreshStream event. Selections and purchases write to SaveManager, save, then
 * call Refresh so the owner can redraw. Data, RefreshStream and DelayNo must be set before Start,
 * since Start reads all three. GetSkinData creates a save entry on first use, so coin and ad
 * handlers always have a record to update.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using UniRx.Triggers;
using UnityEngine.SceneManagement;
using UnityGame.App.Game;
using UnityGame.App.Manager;
using UnityGame.App.Scene;
using UnityGame.Core;
using UnityGame.Core.UI;
using UnityGame.Utility;
using UnityEngine.Events;
using UnityGame.Data;
using UnityGame.Ad;

namespace UnityGame.App.Presenter
{
    public class SkinItem : MonoBehaviour
    {
        // Public -

        public SkinParam Data { get; set; }
        /// <summary>
        /// Called after this item changes save data. It differs from the local refresh in Start,
        /// which redraws only this item.
        /// </summary>
        public UnityAction Refresh { get; set; }
        /// <summary>
        /// Each value emitted reruns this item's redraw. The subscription is tied to this
        /// component's lifetime.
        /// </summary>
        public IObservable<Unit> RefreshStream { get; set; }
        /// <summary>
        /// Staggers the entry animation: item 3 starts 0.3 s after item 0.
        /// </summary>
        public int DelayNo { get; set; }

        // Inspector -

        [SerializeField]
        private Image _ImageThumbnail;

        [SerializeField]
        private GameObject _Lock;

        [SerializeField]
        private GameObject _Selected;

        /// <summary>
        /// Indexed by ButtonType (0 coin, 1 reward-ad, 2 login-bonus lock), so the Inspector order
        /// must match the enum.
        /// </summary>
        [SerializeField]
        private GameObject[] _Actions;

        [SerializeField]
        private Material _MaterialLock;

        [SerializeField]
        private Color _LockColorCoin = Color.white;

        [SerializeField]
        private Color _LockColorOther = Color.white;

        // Private -

        private enum ButtonType
        {
            /// <summary>
            /// Enum values are used as indices into _Actions.
            /// </summary>
            Coin,
            RewardAds,
            LoginbonusLock
        }

        // Function -

        private void Start()
        {
            GetComponent<Image>().enabled = true;
            var btn = GetComponent<Button>();
            var save = SaveManager.Instance;
            // mask is captured by refresh and kept between calls, so each redraw can remove the
            // previous overlay.
            Image mask = null;
            UnityAction refresh = () => { };
            refresh = () =>
            {
                // Null when the skin has no save entry yet, meaning no progress is recorded.
                var skin = save.Game.Skins.FirstOrDefault(x => x.ID == Data.ID);

                // Resets every indicator and disables the select button, so each case below turns
                // on only what applies.
                btn.enabled = false;
                _Lock.SetActive(false);
                _Selected.SetActive(false);
                _Actions.ToList().ForEach(x => { 
                    x.gameObject.SetActive(false);
                });

                // Destroyed at once rather than at the end of the frame, so the old overlay is
                // gone before a new one is created below.
                if (mask != null)
                {
                    DestroyImmediate(mask.gameObject);
                    mask = null;
                }

                // Owned means a free skin (None) or one whose save status is Done. If it is owned
                // and current, only the selected marker shows. If it is owned but not current, the
                // select button is enabled.
                if (Data.Type == SkinConditions.None || ((skin != null) && (skin.Status == SkinStatus.Done)))
                {
                    if (Data.ID == SaveManager.Instance.Game.SkinNo)
                    {
                        _Selected.SetActive(true);
                        return;
                    }

                    btn.enabled = true;
                    return;
                }

                _Lock.SetActive(true);

                // Copies the thumbnail as a child overlay with the lock material, centred on the
                // original.
                mask = Instantiate(_ImageThumbnail.gameObject, _ImageThumbnail.transform).GetImage();
                mask.material = _MaterialLock;
                mask.gameObject.name = "Mask";
                mask.transform.localPosition = Vector3.zero;
                mask.transform.localRotation = Quaternion.identity;

                GameObject action = null;
                switch (Data.Type)
                {
                    case SkinConditions.Coin:
                        action = _Actions[(int)ButtonType.Coin];
                        action.SetActive(true);
                        action.GetComponentInChildren<Text>().text = string.Format("{0}", Data.Amount);
                        // Clickable only when the balance covers the price: 80 coins against a
                        // price of 100 leaves it disabled.
                        action.GetButton().enabled = (SaveManager.Instance.Coin >= Data.Amount);
                        mask.color = _LockColorCoin;
                        break;
                    case SkinConditions.Loginbonus:
                        // Login-bonus skins only show a lock badge, and nothing in this class
                        // unlocks them.
                        action = _Actions[(int)ButtonType.LoginbonusLock];
                        action.SetActive(true);
                        mask.color = _LockColorOther;
                        break;
                    case SkinConditions.RewardAds:
                        action = _Actions[(int)ButtonType.RewardAds];
                        action.SetActive(true);
                        // Shows watched/required, e.g. 2/5, with 0 when no save entry exists.
                        action.GetComponentInChildren<Text>().text = string.Format("{0}/{1}", (skin != null) ? skin.Count : 0, Data.Amount);
                        mask.color = _LockColorOther;
                        break;
                    // Other condition types stay locked under the overlay with no action button.
                    default:
                        break;
                }
            };

            // The thumbnail comes from the PrefabSkin on Resources Skin/<Name>. A missing prefab
            // or component leaves the sprite null.
            _ImageThumbnail.sprite = Resources.Load<GameObject>(string.Format("Skin/{0}", Data.Name))?.GetComponent<PrefabSkin>()?.Thumbnail;
            _ImageThumbnail.SetNativeSize();
            refresh?.Invoke();

            RefreshStream.Subscribe(_ =>
            {
                refresh?.Invoke();
            }).AddTo(this);

            // ThrottleFirst drops repeat clicks within 0.1 s.
            btn.OnClickAsObservable().ThrottleFirst(TimeSpan.FromSeconds(0.1f)).Subscribe(_ =>
            {
                save.Game.SkinNo = Data.ID;
                save.Save();

                Refresh?.Invoke();
                SoundManager.Instance?.PlaySe(SoundManager.Se.Decide);
            });

            // The Where guard ignores clicks unless this is a coin skin. The balance check lives
            // in refresh, which enables this button only when coins suffice.
            _Actions[(int)ButtonType.Coin].GetComponent<Button>().OnClickAsObservable().Where(x => Data.Type == SkinConditions.Coin).ThrottleFirst(TimeSpan.FromSeconds(0.1f)).Subscribe(_ =>
            {
                // GetSkinData guarantees a record exists before Status is set.
                var skin = GetSkinData();
                save.Coin -= Data.Amount;
                save.Game.SkinNo = Data.ID;
                skin.Status = SkinStatus.Done;
                save.Save();

                Refresh?.Invoke();
                // Passes this skin's ID, which SkinUnlock reads back when it opens.
                UIManager.Instance.Show(nameof(SkinUnlock), new PopupParam().SetParam(Data.ID));
                SoundManager.Instance?.PlaySe(SoundManager.Se.Decide);
                Analytics.OnSkinCoin();
            });

            _Actions[(int)ButtonType.RewardAds].GetComponent<Button>().OnClickAsObservable().Where(x => Data.Type == SkinConditions.RewardAds).ThrottleFirst(TimeSpan.FromSeconds(0.1f)).Subscribe(_ =>
            {
                // Each run of this callback counts one view. At Amount views the skin becomes Done
                // and is selected, so with Amount 3 the third view unlocks it.
                AdVideo.Show(() =>
                {
                    var skin = GetSkinData();
                    skin.Count++;

                    if (skin.Count >= Data.Amount)
                    {
                        skin.Status = SkinStatus.Done;
                        save.Game.SkinNo = Data.ID;
                        UIManager.Instance.Show(nameof(SkinUnlock), new PopupParam().SetParam(Data.ID));
                        SoundManager.Instance?.PlaySe(SoundManager.Se.Decide);
                        Analytics.OnSkinAds();
                    }

                    // Saved on every view, not only on unlock, so partial progress persists.
                    save.Save();
                    Refresh?.Invoke();
                });
            });

            // Only reward-ad items follow ad availability: the stream's bool sets whether the ad
            // button is interactable, and a null stream leaves it unchanged.
            if (Data.Type == SkinConditions.RewardAds)
            {
                var stream = AdVideo.OnStream();
                stream?.Subscribe(x =>
                {
                    _Actions[(int)ButtonType.RewardAds].GetButton().interactable = x;
                }).AddTo(this);
            }

            // Stops any tween on this object when it is disabled.
            this.OnDisableAsObservable().Subscribe(_ =>
            {
                LeanTween.cancel(gameObject);
            });

            // Pops to 1.1 and then settles at 1.0, delayed DelayNo × 0.1 s. Alpha becomes 1 only
            // when the tween starts, so waiting items stay invisible.
            LeanTween.scale(gameObject, Vector3.one * 1.1f, 0.2f).setDelay(DelayNo * 0.1f).setOnStart(() => {
                GetComponent<CanvasGroup>().alpha = 1.0f;
            }).setOnComplete(() => {
                LeanTween.scale(gameObject, Vector3.one * 1.0f, 0.1f);
            });
            GetComponent<CanvasGroup>().alpha = 0.0f;
            transform.localScale = Vector3.one * 0.01f;
        }

        /// <summary>
        /// Returns this skin's save record, adding one with only ID set if it is absent. It changes
        /// the save list but does not save; callers call Save.
        /// </summary>
        private SaveManager.SkinData GetSkinData()
        {
            if (SaveManager.Instance.Game.Skins.Any(x => x.ID == Data.ID) == false)
            {
                SaveManager.Instance.Game.Skins.Add(new SaveManager.SkinData()
                {
                    ID = Data.ID
                });
            }

            return SaveManager.Instance.Game.Skins.FirstOrDefault(x => x.ID == Data.ID);
        }
    }
}
