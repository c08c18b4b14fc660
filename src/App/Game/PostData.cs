/*
 * Holds a post's local placement and score offset; Clone gives an independent copy because every
 * field is a struct.
 */
using System;
using UnityEngine;

namespace UnityGame.App.Game
{
    [Serializable]
    public class PostData : ICloneable
    {
        public Vector3 Pos;
        public Quaternion Rot;
        public Vector2 ScorePos;

        public object Clone()
        {
            return MemberwiseClone();
        }
    }
}
