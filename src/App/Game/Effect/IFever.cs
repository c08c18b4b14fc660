namespace UnityGame.App.Game.Effect
{
    /// <summary>
    /// An effect under the player, played when a fever starts.
    /// </summary>
    public interface IFever
    {
        void Run();
    }
}
