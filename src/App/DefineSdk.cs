/*
 * Gathers compile-time string constants that configure the Game Center, interstitial ad,
 * attribution and analytics SDKs, plus a ranking ID; being const, each value is copied into every
 * assembly that references it when that assembly compiles.
 */
namespace UnityGame.App
{
    public class DefineSdk
    {
        /// <summary>GameCenter：AppleID</summary>
        public const string AppleId = "YOUR_APPLE_ID";
        
        /// <summary>インタースティシャル広告</summary>
        public const string AdIronSource = "YOUR_IRONSOURCE_APP_KEY";

        /// <summary>appsflyers</summary>
        public const string AppsFlyerDevKey = "ENTER_YOUR_DEV_KEY";
    
        /// <summary>tenjin</summary>
        public const string TenjinApiKey = "YOUR_TENJIN_API_KEY";
    
        /// <summary>ランキングID</summary>
        public const string RankingID = "YOUR_RANKING_ID";
    }
}
