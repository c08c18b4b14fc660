/*
 * Declares a MonoBehaviour component with an empty body.
 */
using R = UnityGame.App.Game.PostData;
using UnityEngine;

namespace UnityGame.App.Game
{
    public class PostEdit : MonoBehaviour
    {}
}
