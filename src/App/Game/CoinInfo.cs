namespace UnityGame.App.Game
{
    /// <summary>
    /// コイン情報
    /// </summary>
    public class CoinInfo
    {
        /// <summary>
        /// フィーバーモード
        /// </summary>
        public bool IsFever { get; set; }
    }
}
