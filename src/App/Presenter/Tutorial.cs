/*
 * Drives the hold-and-release tutorial overlay from a stream of UIStatus values. For each status
 * it shows only the matching text, tweens that text in or out, and fires an Animator trigger. Each
 * tween and completion hook registers cleanup on _Cancel, which runs and clears at the next
 * status. On Completed the root hides once the Animator leaves its Complete state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using UniRx.Triggers;
using UnityEngine.SceneManagement;
using UnityGame.Core;
using UnityEngine.Events;
using static UnityGame.App.Game.Player.Tutorial;

namespace UnityGame.App.Presenter
{
    public class Tutorial : MonoBehaviour
    {
        // Inspector -

        [SerializeField]
        private GameObject _Root;

        /// <summary>
        /// Indexed by (int)UIStatus, so the list order must follow the enum for every status
        /// received.
        /// </summary>
        [SerializeField]
        private List<GameObject> _Texts;

        // Private -

        UnityEvent _Cancel = new UnityEvent();

        // Function -

        public void Set(IObservable<UIStatus> stream)
        {
            _Root.SetActive(true);

            // Needs an Animator below this object, with an ObservableStateMachineTrigger behaviour
            // for Completed.
            var anim = GetComponentInChildren<Animator>();
            stream.Subscribe(x =>
            {
                _Texts.ForEach(y =>
                {
                    y?.SetActive(false);
                });

                _Texts[(int)x]?.SetActive(true);

                // Stops the previous status's tweens and completion hook before the new one
                // starts, then drops them, so each runs once.
                _Cancel?.Invoke();
                _Cancel.RemoveAllListeners();
                // Cleared on every status, so only None leaves IsReset true.
                anim.SetBool("IsReset", false);

                switch (x)
                {
                    case UIStatus.TapAndHold:
                    case UIStatus.KeepHolding:
                        AppearText(_Texts[(int)x]);
                        anim.SetTrigger("IsAppear");
                        break;
                    case UIStatus.ReleaseNow:
                        AppearText(_Texts[(int)x]);
                        anim.SetTrigger("IsRelease");
                        break;
                    case UIStatus.Completed:
                        DissapearText(_Texts[(int)x]);
                        anim.SetTrigger("IsComplete");

                        // If a later status arrives first, disposing this through _Cancel stops it
                        // from hiding the overlay.
                        var dispose = anim.GetBehaviour<ObservableStateMachineTrigger>().OnStateExitAsObservable().Where(y => y.StateInfo.IsName("Complete")).Subscribe(_ => {
                            _Root.SetActive(false);
                        });

                        _Cancel.AddListener(() => { 
                            dispose?.Dispose();
                        });
                        break;
                    case UIStatus.None:
                        // None resets the Animator but leaves the root active.
                        anim.SetBool("IsReset", true);
                        break;
                }
            }).AddTo(this);
        }

        /// <summary>
        /// Fades in from alpha 0 and shrinks from 1.4 to 1 over 0.2 s. It ignores time scale, so it
        /// still plays when time is scaled or paused.
        /// </summary>
        private void AppearText(GameObject go)
        {
            var txt = go.GetText();
            txt.SetColorA(0);

            LeanTween.alphaText(go.GetRectTransform(), 1, 0.2f).setIgnoreTimeScale(true);

            go.transform.localScale = Vector3.one * 1.4f;
            LeanTween.scale(go, Vector3.one, 0.2f).setIgnoreTimeScale(true);

            _Cancel.AddListener(() => {
                LeanTween.cancel(go.GetRectTransform());
                LeanTween.cancel(go);
            });
        }

        /// <summary>
        /// Only the alpha tween needs cancelling, because no scale tween starts here.
        /// </summary>
        private void DissapearText(GameObject go)
        {
            var txt = go.GetText();
            txt.SetColorA(1);
            LeanTween.alphaText(go.GetRectTransform(), 0, 0.2f).setIgnoreTimeScale(true);

            _Cancel.AddListener(() => {
                LeanTween.cancel(go.GetRectTransform());
            });
        }
    }
}
