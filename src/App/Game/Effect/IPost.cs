namespace UnityGame.App.Game.Effect
{
    /// <summary>
    /// An effect under a mailbox, played when a letter is posted.
    /// </summary>
    public interface IPost
    {
        void StartEffect(bool isFever);
    }
}
