// Part of the plain Unity engine stand-in: the integer value types Vector2Int, Vector3Int, RectInt, BoundsInt and RangeInt.
using System;

namespace UnityEngine
{
    [Serializable]
    public struct Vector2Int
    {
        public int x;
        public int y;
    }

    [Serializable]
    public struct Vector3Int
    {
        public int x;
        public int y;
        public int z;
    }

    [Serializable]
    public struct RectInt
    {
        public int x;
        public int y;
        public int width;
        public int height;
    }

    [Serializable]
    public struct BoundsInt
    {
        public Vector3Int position;
        public Vector3Int size;
    }

    [Serializable]
    public struct RangeInt
    {
        public int start;
        public int length;
    }
}
