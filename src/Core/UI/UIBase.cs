using System;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace UnityGame.Core.UI
{
    /// <summary>
    /// A popup. Its object stays active so that subclasses can listen from Start; what opens and
    /// closes is the _UI child, which is hidden in Awake. Opening and closing each take AnimSec
    /// seconds of real time, with _UI growing in and shrinking out, and are told through the
    /// pre- and post- streams. The optional decide and cancel buttons close the popup.
    /// </summary>
    public class UIBase : MonoBehaviour
    {
        /// <summary>
        /// Index of the decide sound in SoundSystem's effect list.
        /// </summary>
        private const int SeDecide = 0;

        /// <summary>
        /// Index of the close sound in SoundSystem's effect list; a cancel plays it too.
        /// </summary>
        private const int SeClose = 1;

        /// <summary>
        /// Scale _UI grows from when opening and shrinks to when closing.
        /// </summary>
        private const float AnimScale = 0.8f;

        /// <summary>
        /// The content that is shown while open.
        /// </summary>
        [SerializeField]
        protected GameObject _UI;

        /// <summary>
        /// Sends decide and closes, when set.
        /// </summary>
        [SerializeField]
        private Button _BtnDecide;

        /// <summary>
        /// Cancels, when set.
        /// </summary>
        [SerializeField]
        private Button _BtnCancel;

        /// <summary>
        /// What the opener handed over; a new one when opened without one.
        /// </summary>
        protected PopupParam _PopupParam;

        private bool _IsOpen;

        private readonly Subject<Unit> _StreamPreOpen = new Subject<Unit>();

        private readonly Subject<Unit> _StreamOpen = new Subject<Unit>();

        private readonly Subject<Unit> _StreamPreClose = new Subject<Unit>();

        private readonly Subject<Unit> _StreamClose = new Subject<Unit>();

        private readonly Subject<Unit> _StreamDecide = new Subject<Unit>();

        private readonly Subject<Unit> _StreamCancel = new Subject<Unit>();

        /// <summary>
        /// Seconds that opening and closing take.
        /// </summary>
        protected virtual float AnimSec { get { return 0.2f; } }

        private void Awake()
        {
            _UI.SetActive(false);

            if (_BtnDecide != null)
            {
                _BtnDecide.OnClickAsObservable()
                    .Where(_ => _IsOpen)
                    .Subscribe(_ =>
                    {
                        PlaySeDecide();
                        _StreamDecide.OnNext(Unit.Default);
                        Close();
                    })
                    .AddTo(this);
            }

            if (_BtnCancel != null)
            {
                _BtnCancel.OnClickAsObservable()
                    .Subscribe(_ => OnCancel())
                    .AddTo(this);
            }
        }

        /// <summary>
        /// Opens with the param from PopupSystem.
        /// </summary>
        internal void Open(PopupParam param)
        {
            _PopupParam = param;
            Open();
        }

        /// <summary>
        /// Shows _UI. Opening an open popup runs its opening again, e.g. for a new param.
        /// </summary>
        public void Open()
        {
            _IsOpen = true;
            _PopupParam = _PopupParam ?? new PopupParam();

            _StreamPreOpen.OnNext(Unit.Default);

            LeanTween.cancel(_UI);
            _UI.SetActive(true);
            _UI.transform.localScale = Vector3.one * AnimScale;
            LeanTween.scale(_UI, Vector3.one, AnimSec)
                .setIgnoreTimeScale(true)
                .setOnComplete(() => _StreamOpen.OnNext(Unit.Default));
        }

        /// <summary>
        /// Hides _UI, then runs the param's close action. Does nothing when not open.
        /// </summary>
        public void Close()
        {
            if (!_IsOpen)
            {
                return;
            }

            PlaySeClose();
            CloseWithoutSe();
        }

        /// <summary>
        /// Sends cancel, closes and runs the param's cancel action. Does nothing when not open.
        /// </summary>
        protected void OnCancel()
        {
            if (!_IsOpen)
            {
                return;
            }

            PlaySeCancel();
            _StreamCancel.OnNext(Unit.Default);
            CloseWithoutSe();
            _PopupParam.Cancel?.Invoke();
        }

        /// <summary>
        /// Closes; the caller has played the sound.
        /// </summary>
        private void CloseWithoutSe()
        {
            _IsOpen = false;
            var param = _PopupParam;

            _StreamPreClose.OnNext(Unit.Default);

            LeanTween.cancel(_UI);
            LeanTween.scale(_UI, Vector3.one * AnimScale, AnimSec)
                .setIgnoreTimeScale(true)
                .setOnComplete(() =>
                {
                    _UI.SetActive(false);
                    _StreamClose.OnNext(Unit.Default);
                    param.Close?.Invoke();
                });
        }

        /// <summary>
        /// Before _UI shows.
        /// </summary>
        public IObservable<Unit> OnPreOpen()
        {
            return _StreamPreOpen;
        }

        /// <summary>
        /// When _UI has finished opening.
        /// </summary>
        public IObservable<Unit> OnOpen()
        {
            return _StreamOpen;
        }

        /// <summary>
        /// When closing starts.
        /// </summary>
        public IObservable<Unit> OnPreClose()
        {
            return _StreamPreClose;
        }

        /// <summary>
        /// When _UI has been hidden.
        /// </summary>
        public IObservable<Unit> OnClose()
        {
            return _StreamClose;
        }

        /// <summary>
        /// When the decide button is pressed, before closing.
        /// </summary>
        public IObservable<Unit> OnDecideObservable()
        {
            return _StreamDecide;
        }

        /// <summary>
        /// When the popup is cancelled, before closing.
        /// </summary>
        public IObservable<Unit> OnCancelObservable()
        {
            return _StreamCancel;
        }

        /// <summary>
        /// Plays the decide sound.
        /// </summary>
        protected virtual void PlaySeDecide()
        {
            Singleton<SoundSystem>.Instance?.PlaySe(SeDecide);
        }

        /// <summary>
        /// Plays the close sound.
        /// </summary>
        protected virtual void PlaySeClose()
        {
            Singleton<SoundSystem>.Instance?.PlaySe(SeClose);
        }

        /// <summary>
        /// Plays the cancel sound, which is the close sound.
        /// </summary>
        protected virtual void PlaySeCancel()
        {
            Singleton<SoundSystem>.Instance?.PlaySe(SeClose);
        }
    }
}
