/*
 * Builds and drives the skin selection screen. Start wires the back, random-unlock and ad-reward
 * buttons, spawns one item per configured skin, and keeps the random-unlock button in step with
 * the coin balance. The handlers share the save singleton, its skin list, and a refresh subject
 * that is handed to every item. Purchases and ad rewards write to the save, persist it, and then
 * push a refresh signal to the items. The interactable state of the unlock button also drives two
 * Animators, so the animated button switches depending on whether a random unlock is affordable.
 */
using System;
using System.Linq;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityGame.Ad;
using UnityGame.App.Game;
using UnityGame.App.Manager;
using UnityGame.App.Presenter;
using UnityGame.Core.UI;
using UnityGame.Data;
using Screen = UnityEngine.Screen;

namespace UnityGame.App.Scene
{
    public class Skin : Base
    {
        [SerializeField] private DataSkin _DataSkin;
        [SerializeField] private Button _BtnBack;
        [SerializeField] private GameObject _PrefabItem;
        [SerializeField] private Transform _Content;
        [SerializeField] private Button _BtnUnlockRandom;
        [SerializeField] private Button _BtnAdsVideo;
        [SerializeField] private Text _TextUnlockRandomCost;
        [SerializeField] private Text _TextAddAdsCoin;

        /// <summary>
        /// Shared by every spawned item; one OnNext here is the signal all items receive.
        /// </summary>
        private Subject<Unit> _RefreshStream = new Subject<Unit>();
        
        private void Start()
        {
            var save = SaveManager.Instance;
            var saveSkin = save.Game.Skins;
            
            // Handed to items and called after each coin or skin change, so one call reaches every
            // subscriber of _RefreshStream.
            UnityAction refresh = () =>
            {
                _RefreshStream?.OnNext(Unit.Default);
            };

            // ThrottleFirst keeps only the first click within 0.1 s, so a quick double tap does
            // not go back twice.
            _BtnBack.OnClickAsObservable()
                .ThrottleFirst(TimeSpan.FromSeconds(0.1f))
                .Subscribe(_ =>
                {
                    Manager.SceneManager.Instance.Back();
                    SoundManager.Instance?.PlaySe(SoundManager.Se.Close);
                });

            // Enables random unlock only when coins cover the cost and at least one coin-type skin
            // has no save entry; for example, a cost of 100 with 80 coins disables it regardless
            // of the remaining skins.
            UnityAction refreshRandomBtn = () =>
            {
                if (save.Coin < _DataSkin.CostUnlockRandom)
                {
                    _BtnUnlockRandom.interactable = false;
                    return;
                }
                
                if (_DataSkin.Skins.Where(x => x.Type == SkinConditions.Coin && !saveSkin.Any(y => y.ID == x.ID)).Any())
                {
                    _BtnUnlockRandom.interactable = true;
                }
                else
                {
                    _BtnUnlockRandom.interactable = false;
                }
            };
            _BtnUnlockRandom.OnClickAsObservable()
                .ThrottleFirst(TimeSpan.FromSeconds(0.1f))
                .Subscribe(_ =>
                {
                    // Candidates are coin-type skins whose ID has no save entry, and the empty
                    // check guards First below. Coins are not rechecked here, so affordability
                    // rests on refreshRandomBtn having set the button's interactable state.
                    var unlocks = _DataSkin.Skins
                        .Where(x => x.Type == SkinConditions.Coin && !saveSkin.Any(y => y.ID == x.ID))
                        .ToList();
                    if (unlocks.Count == 0)
                    {
                        return;
                    }

                    // Sorting by fresh GUIDs picks one candidate at random with equal odds.
                    var unlock = unlocks.OrderBy(__ => Guid.NewGuid()).First();
                    // Owning, selecting and paying are all persisted by a single Save before the
                    // refresh and the popup.
                    save.Game.Skins.Add(new SaveManager.SkinData {ID = unlock.ID, Status = SkinStatus.Done});
                    save.Game.SkinNo = unlock.ID;
                    save.Coin -= _DataSkin.CostUnlockRandom;
                    save.Save();
                    refresh?.Invoke();
                    refreshRandomBtn();
                    UIManager.Instance
                        .Show(nameof(SkinUnlock), new PopupParam().SetParam(unlock.ID));
                    SoundManager.Instance?.PlaySe(SoundManager.Se.Decide);
                    Analytics.OnSkinCoin();
                });

            var animUnlock = _BtnUnlockRandom.GetComponent<Animator>(); 
            var animAds = _BtnAdsVideo.GetComponent<Animator>(); 
            // Polled each frame: when the unlock is affordable its button animates, otherwise the
            // ad button animates instead.
            this._BtnUnlockRandom.ObserveEveryValueChanged(x => x.interactable)
                .Subscribe(x =>
                {
                    animUnlock.SetBool("IsPlay", x == true);
                    animAds.SetBool("IsPlay", x != true);
                });
            
            _TextUnlockRandomCost.text = $"{_DataSkin.CostUnlockRandom}";
            _BtnAdsVideo.OnClickAsObservable()
                .ThrottleFirst(TimeSpan.FromSeconds(0.1f))
                .Subscribe(_ =>
                {
                    // The coin reward runs only inside the completion callback, while the sound
                    // below plays immediately on click.
                    AdVideo.Show(() =>
                    {
                        save.Coin += _DataSkin.AddCoinAds;
                        save.Save();
                        refresh?.Invoke();
                        CoinUI.Create(_BtnAdsVideo.transform.position, 10);
                        Analytics.OnAdsVideoSkin();
                    });
                    SoundManager.Instance?.PlaySe(SoundManager.Se.Decide);
                });
            _TextAddAdsCoin.text = $"+{_DataSkin.AddCoinAds}";

            // Creates one item per skin in data order. DelayNo is the list index; with duplicate
            // entries, IndexOf gives each the first matching position.
            _DataSkin.Skins.ToList()
                .ForEach(x =>
                {
                    var go = Instantiate(_PrefabItem, _Content);
                    var skin = go.GetComponent<SkinItem>();
                    skin.Data = x;
                    skin.Refresh = refresh;
                    skin.RefreshStream = this._RefreshStream;
                    skin.DelayNo = _DataSkin.Skins.IndexOf(x);
                });
            
            // Re-evaluates the unlock button whenever the coin stream emits, including after ad
            // rewards; AddTo ends the subscription with this component.
            save.StreamCoin
                .Subscribe(x =>
                {
                    refreshRandomBtn();
                })
                .AddTo(this);

            // If OnStream returns null, the ad button is left as it is; otherwise each emitted
            // flag sets its interactable state.
            AdVideo.OnStream()?
                .Subscribe(x => this._BtnAdsVideo.interactable = x)
                .AddTo(this);

            SoundManager.Instance?.PlaySe(SoundManager.Se.Popup);
        }
    }
}
