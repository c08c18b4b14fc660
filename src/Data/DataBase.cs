using UnityEngine;

namespace UnityGame.Data
{
    /// <summary>
    /// Base of the game's data assets.
    /// </summary>
    public class DataBase : ScriptableObject
    {
    }
}
