/*
 * At start, fills the Text on this object with the TextData entry named by _VariableName, so a
 * label's string is chosen in the Inspector.
 */
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using UniRx.Triggers;
using UnityGame.Core;
using UnityGame.Utility;

namespace UnityGame.App.Presenter
{
    public class TextSetter : MonoBehaviour
    {
        // Inspector -

        [SerializeField]
        private string _VariableName = string.Empty;

        // Function -

        private void Start()
        {
            gameObject.GetText().text = TextData.Get(_VariableName);
        }
    }
}
