using UnityEngine;

namespace UnityGame.Core
{
    /// <summary>
    /// The language the app shows, from the device language.
    /// </summary>
    public static class AppLanguage
    {
        /// <summary>
        /// Japanese and the Chinese variants as the device reports them; English for any other
        /// language.
        /// </summary>
        public static SystemLanguage Language
        {
            get
            {
                switch (Application.systemLanguage)
                {
                    case SystemLanguage.Japanese:
                    case SystemLanguage.Chinese:
                    case SystemLanguage.ChineseSimplified:
                    case SystemLanguage.ChineseTraditional:
                        return Application.systemLanguage;
                    default:
                        return SystemLanguage.English;
                }
            }
        }
    }
}
