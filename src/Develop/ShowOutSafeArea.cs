using UnityEngine;

namespace UnityGame.Develop
{
    /// <summary>
    /// UIのセーフエリア表示
    /// </summary>
    public class ShowOutSafeArea : MonoBehaviour
    {
    }
}
