using System;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace UnityGame.Core.UI
{
    /// <summary>
    /// An on/off switch: a tap on the Button of this object flips it, shows the look of the new
    /// state and sends it.
    /// </summary>
    public class SwitchUI : MonoBehaviour
    {
        /// <summary>
        /// Shown while on.
        /// </summary>
        [SerializeField]
        private GameObject _On;

        /// <summary>
        /// Shown while off.
        /// </summary>
        [SerializeField]
        private GameObject _Off;

        private bool _IsOn;

        private readonly Subject<bool> _Stream = new Subject<bool>();

        private void Awake()
        {
            gameObject.GetButton().OnClickAsObservable()
                .Subscribe(_ =>
                {
                    Set(!_IsOn);
                    _Stream.OnNext(_IsOn);
                })
                .AddTo(this);
        }

        /// <summary>
        /// Sets the state without sending it.
        /// </summary>
        public void Set(bool isOn)
        {
            _IsOn = isOn;
            _On.SetActive(isOn);
            _Off.SetActive(!isOn);
        }

        /// <summary>
        /// The state after each tap.
        /// </summary>
        public IObservable<bool> OnStream()
        {
            return _Stream;
        }
    }
}
