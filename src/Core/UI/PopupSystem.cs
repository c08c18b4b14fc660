using System.Linq;

namespace UnityGame.Core.UI
{
    /// <summary>
    /// Opens popups by name. The popups are the UIBase objects below this object.
    /// </summary>
    public class PopupSystem : Singleton<PopupSystem>
    {
        /// <summary>
        /// Opens the popup whose class has the given name.
        /// </summary>
        /// <param name="name">Class name of the popup.</param>
        /// <param name="param">What the popup receives; a new one when null.</param>
        /// <returns>The param the popup holds, so the caller can add actions to it.</returns>
        public PopupParam Show(string name, PopupParam param)
        {
            param = param ?? new PopupParam();

            GetComponentsInChildren<UIBase>(true)
                .First(x => x.GetType().Name == name)
                .Open(param);

            return param;
        }
    }
}
