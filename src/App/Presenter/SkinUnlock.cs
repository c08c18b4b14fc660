/*
 * Popup showing the thumbnail of a newly unlocked skin. On each open it reads the skin ID passed
 * in the popup parameter, finds the matching entry in _DataSkin and loads its thumbnail from
 * Resources the same way the skin list does.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using UniRx.Triggers;
using UnityEngine.SceneManagement;
using UnityGame.App.Manager;
using UnityGame.App.Scene;
using UnityGame.Core;
using UnityGame.Utility;
using UnityEngine.Events;
using UnityGame.Core.UI;
using UnityGame.Data;

namespace UnityGame.App.Presenter
{
    public class SkinUnlock : UIBase
    {
        // Inspector -

        [SerializeField]
        private DataSkin _DataSkin;

        [SerializeField]
        private Image _ImageSkin;

        // Function - 

        private void Start()
        {
            OnOpen().Subscribe(_ =>
            {
                var id = _PopupParam.GetParam<int>();
                var data = _DataSkin.Skins.FirstOrDefault(x => x.ID == id);

                // A missing prefab or component leaves the sprite null.
                _ImageSkin.sprite = Resources.Load<GameObject>(string.Format("Skin/{0}", data.Name))?.GetComponent<PrefabSkin>()?.Thumbnail;
                _ImageSkin.SetNativeSize();
            });
        }
    }
}
