/*
 * Declares a component with a nested serializable curve settings class and an empty Start.
 */
using UnityEngine;

namespace UnityGame.Develop
{
    public class CreateCurveEdge : MonoBehaviour
    {
        [System.Serializable]
        class CurveData
        {
            public float Radius;
            public float Straight;
            public float StraightOffset;
            /// <summary>
            /// Defaults to one division with the base at the origin.
            /// </summary>
            public int Division = 1;
            public Vector2 BasePos = Vector2.zero;
        }
        
        void Start()
        {}
    }
}
