/*
 * The app's popup system singleton: it removes duplicate copies and adds a one-argument entry
 * point for showing a named UI.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

using UniRx;

using UnityGame.Core;

namespace UnityGame.App.Manager
{
    [DisallowMultipleComponent]
    public class UIManager : UnityGame.Core.UI.PopupSystem
    {
        /// <summary>
        /// インスタンス.
        /// </summary>
        /// <value>The instance.</value>
        public static UIManager Instance
        {
            get
            {
                // The cast throws if the registered PopupSystem is not a UIManager.
                return (UIManager)(Singleton<Core.UI.PopupSystem>.Instance);
            }
        }

        #region MonoBehaviour
        private void Awake()
        {
            if (Instance != this)
            {
                Destroy(gameObject);
                return;
            }
        }

        private void Start()
        {
        }
        #endregion

        /// <summary>
        /// Show the specified inpector UI.
        /// </summary>
        /// <param name="nameUI">Name UI.</param>
        public void ShowFromInspector(string nameUI)
        {
            // Takes a single string, so it can be bound to an event in the Inspector; it passes
            // null as the second argument to Show.
            Show(nameUI, null);
        }
    }
}
