/*
 * Binds one switch to both music and sound effects. The switch shows the saved BGM flag. Each
 * toggle writes the same value to both config flags, saves, and applies them to SoundManager.
 */
using System;
using UnityEngine;
using UniRx;
using UniRx.Triggers;
using UnityEngine.SceneManagement;
using UnityGame.App.Game;
using UnityGame.App.Manager;
using UnityGame.Core;
using UnityGame.Core.UI;
using UnityGame.Utility;

namespace UnityGame.App.Presenter
{
    public class SoundSetting : MonoBehaviour
    {
        // Function -

        private void Start()
        {
            var ui = GetComponent<SwitchUI>();
            ui.Set(SaveManager.Instance.Config.IsBgm);
            ui.OnStream().Subscribe(x =>
            {
                SaveManager.Instance.Config.IsBgm = x;
                SaveManager.Instance.Config.IsSe = x;
                SaveManager.Instance.Save();
                SoundManager.Instance.SetSoundSetting(x, x);
            });
        }
    }
}
