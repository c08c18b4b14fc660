namespace UnityGame.App.Manager
{
    /// <summary>
    /// Hands out unique IDs.
    /// </summary>
    public interface IID
    {
        int GetID();
    }
}
