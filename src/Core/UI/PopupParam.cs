using System;

namespace UnityGame.Core.UI
{
    /// <summary>
    /// What the opener of a popup hands to it and gets back: a value either side may set, and
    /// the actions to run when the popup closes or is cancelled.
    /// </summary>
    public class PopupParam
    {
        private object _Param;

        private Action _Close;

        private Action _Cancel;

        /// <summary>
        /// Runs when the popup has closed.
        /// </summary>
        internal Action Close
        {
            get { return _Close; }
        }

        /// <summary>
        /// Runs when the popup is cancelled.
        /// </summary>
        internal Action Cancel
        {
            get { return _Cancel; }
        }

        /// <summary>
        /// Sets the value.
        /// </summary>
        public PopupParam SetParam(object param)
        {
            _Param = param;
            return this;
        }

        /// <summary>
        /// The value, cast to the type it was set as.
        /// </summary>
        public T GetParam<T>()
        {
            return (T)_Param;
        }

        /// <summary>
        /// Sets the action run when the popup has closed.
        /// </summary>
        public PopupParam SetClose(Action close)
        {
            _Close = close;
            return this;
        }

        /// <summary>
        /// Sets the action run when the popup is cancelled.
        /// </summary>
        public PopupParam SetCancel(Action cancel)
        {
            _Cancel = cancel;
            return this;
        }
    }
}
