// Part of the plain Unity engine stand-in: Bounds, an axis-aligned box given by its center and extents.
using System;

namespace UnityEngine
{
    [Serializable]
    public struct Bounds
    {
        Vector3 _center;
        Vector3 _extents;

        public Vector3 center { get => _center; }
        public Vector3 extents { get => _extents; }
    }
}
