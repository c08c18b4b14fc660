namespace UnityGame.Core
{
    /// <summary>
    /// Background music tracks; each value is the index of its clip in SoundSystem's BGM list.
    /// The game plays no background music, so there are no tracks yet.
    /// </summary>
    public enum Bgm
    {
    }
}
