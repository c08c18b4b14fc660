/*
 * Runs at startup: it turns off logging, initialises the attribution SDKs, asks for notification
 * permission and then loads the scene at build index 1.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

namespace UnityGame.App.Scene
{
    /// <summary>
    /// 初期起動時制御
    /// </summary>
    public class Init : MonoBehaviour
    {
        /// <summary>
        /// Awake.
        /// </summary>
        private void Awake()
        {
            // This disables output from every Debug log call for the rest of the app.
            Debug.unityLogger.logEnabled = false;
        }

        /// <summary>
        /// Start.
        /// </summary>
        private void Start()
        {
            // アトリビューションSDK設定
            SetupSdk();

            // 通知許可
            Plugins.PermitNotification();
            
            // メニューシーンを起動
            SceneManager.LoadScene(1);
        }

        // アトリビューション設定
        private void SetupSdk()
        {
            // アイガ初期起動
            IgaworksUnityAOS.IgaworksUnityPluginAOS.InitPlugin();
            // The plugin is initialised before the application and the session are started.
            IgaworksUnityAOS.IgaworksUnityPluginAOS.Common.startApplication();
            IgaworksUnityAOS.IgaworksUnityPluginAOS.Common.startSession();
            
            // テンジン初期起動
            BaseTenjin instance = Tenjin.getInstance("YOUR_TENJIN_API_KEY");
            instance.Connect();
        }
    }
}
