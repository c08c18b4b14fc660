/*
 * Exposes the shared EffectSystem singleton as an EffectManager and lets callers spawn effects by
 * EffectType, passing its integer value to the base Activate.
 */
using UnityEngine;
using UnityGame.Core.Effect;

namespace UnityGame.App.Manager
{
    [DisallowMultipleComponent]
    public class EffectManager : EffectSystem
    {
        public static new EffectManager Instance => (EffectManager)EffectSystem.Instance;

        public void Activate(EffectType type, Vector3 wpos, Quaternion rot, Transform parent = null)
        {
            Activate((int)type, wpos, rot, parent);
        }
    }
}
