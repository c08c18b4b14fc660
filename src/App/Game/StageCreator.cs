/*
 * Declares a MonoBehaviour component whose body holds no members.
 */
using UnityEngine;
using UnityGame.Data;
using R = UnityGame.App.Game.RoadData;

namespace UnityGame.App.Game
{
    public class StageCreator : MonoBehaviour
    {
    }
}
