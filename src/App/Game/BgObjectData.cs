namespace UnityGame.App.Game
{
    /// <summary>
    /// 背景オブジェクトデータ
    /// </summary>
    [System.Serializable]
    public class BgObjectData : System.ICloneable
    {
        /// <summary>
        /// タイプ
        /// </summary>
        public UnityGame.Data.BgObjectType BgObjectType;
        /// <summary>
        /// 位置
        /// </summary>
        public UnityEngine.Vector3 Pos;
        /// <summary>
        /// 回転
        /// </summary>
        public UnityEngine.Quaternion Rot;
        /// <summary>
        /// 大きさ
        /// </summary>
        public UnityEngine.Vector3 Scale;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public BgObjectData()
        {
            // Defaults to one so new data starts at unit scale.
            Scale = UnityEngine.Vector3.one;
        }

        /// <summary>
        /// コピー
        /// </summary>
        /// <returns>データ</returns>
        public object Clone()
        {
            // This is a shallow copy; every field is a value type, so changes to the copy do not
            // reach the original.
            return MemberwiseClone();
        }
    }
}
