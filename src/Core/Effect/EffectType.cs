namespace UnityGame.Core.Effect
{
    /// <summary>
    /// Effects that EffectSystem can place; each value is the index of its prefab in the
    /// EffectSystem list. The game places no effect through it yet, so there are none.
    /// </summary>
    public enum EffectType
    {
    }
}
