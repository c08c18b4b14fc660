/*
 * Turns a click on this object's button into a scene change to the configured name, playing the
 * decide sound before the change.
 */
using System;
using UniRx;
using UnityEngine;
using UnityGame.App.Manager;
using UnityGame.Core;

namespace UnityGame.App.Scene
{
    /// <summary>
    /// シーン切り替え
    /// </summary>
    public class Changer : MonoBehaviour
    {
        // シーン名
        [SerializeField] private string _Name = string.Empty;

        // シングルシーン
        [SerializeField] private bool _IsSingle = false;
        
        /// <summary>
        /// Start.
        /// </summary>
        private void Start()
        {
            gameObject.GetButton().OnClickAsObservable()
                .ThrottleFirst(TimeSpan.FromSeconds(0.1f))
                .Do(_ => SoundManager.Instance?.PlaySe(SoundManager.Se.Decide))
                .Subscribe(_ =>
                {
                    // _IsSingle is passed through unchanged; its effect is decided by
                    // SceneManager.Change.
                    SceneManager.Instance.Change(_Name, _IsSingle);
                });
        }
    }
}
