// A small working stand-in for LeanTween (the tween library is not served by any registry),
// written for the calls this project makes. Tweens really move their values frame by frame,
// advanced by a hidden driver object that survives scene loads.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Starts and cancels tweens.
/// </summary>
public static class LeanTween
{
    /// <summary>
    /// Running tweens in creation order.
    /// </summary>
    private static readonly List<LTDescr> _Tweens = new List<LTDescr>();

    /// <summary>
    /// The hidden object whose Update advances the tweens; made on the first tween.
    /// </summary>
    private static LeanTweenDriver _Driver;

    /// <summary>
    /// Last unique id given; ids are never reused.
    /// </summary>
    private static int _LastId;

    public static LTDescr value(float from, float to, float time)
    {
        var d = Add(null, time);
        d.Init = () => r => d.OnUpdateFloat?.Invoke(Lerp(from, to, r));
        return d;
    }

    public static LTDescr value(GameObject gameObject, Color from, Color to, float time)
    {
        var d = Add(gameObject, time);
        d.Init = () => r => d.OnUpdateColor?.Invoke(Lerp(from, to, r));
        return d;
    }

    public static LTDescr value(GameObject gameObject, Action<Color> callOnUpdate, Color from, Color to, float time)
    {
        return value(gameObject, from, to, time).setOnUpdateColor(callOnUpdate);
    }

    public static LTDescr move(GameObject gameObject, Vector3 to, float time)
    {
        var t = gameObject.transform;
        return Vector(gameObject, time, () => t.position, v => t.position = v, () => to);
    }

    /// <summary>
    /// Moves toward a transform, following it if it moves meanwhile.
    /// </summary>
    public static LTDescr move(GameObject gameObject, Transform to, float time)
    {
        var t = gameObject.transform;
        return Vector(gameObject, time, () => t.position, v => t.position = v, () => to.position);
    }

    public static LTDescr moveLocal(GameObject gameObject, Vector3 to, float time)
    {
        var t = gameObject.transform;
        return Vector(gameObject, time, () => t.localPosition, v => t.localPosition = v, () => to);
    }

    public static LTDescr moveLocalY(GameObject gameObject, float to, float time)
    {
        var t = gameObject.transform;
        var d = Add(gameObject, time);
        d.Init = () =>
        {
            var from = t.localPosition.y;
            return r =>
            {
                var p = t.localPosition;
                t.localPosition = new Vector3(p.x, Lerp(from, to, r), p.z);
            };
        };
        return d;
    }

    public static LTDescr scale(GameObject gameObject, Vector3 to, float time)
    {
        var t = gameObject.transform;
        return Vector(gameObject, time, () => t.localScale, v => t.localScale = v, () => to);
    }

    /// <summary>
    /// Fades the SpriteRenderer on the object.
    /// </summary>
    public static LTDescr alpha(GameObject gameObject, float to, float time)
    {
        return Fade(gameObject, to, time, () => gameObject.GetComponent<SpriteRenderer>(), x => x.color, (x, c) => x.color = c);
    }

    public static LTDescr alphaCanvas(CanvasGroup canvasGroup, float to, float time)
    {
        var d = Add(canvasGroup.gameObject, time);
        d.Init = () =>
        {
            var from = canvasGroup.alpha;
            return r => canvasGroup.alpha = Lerp(from, to, r);
        };
        return d;
    }

    /// <summary>
    /// Fades the Text on the object.
    /// </summary>
    public static LTDescr alphaText(RectTransform rectTransform, float to, float time)
    {
        var gameObject = rectTransform.gameObject;
        return Fade(gameObject, to, time, () => gameObject.GetComponent<Text>(), x => x.color, (x, c) => x.color = c);
    }

    /// <summary>
    /// Stops every tween on the object, without completing them.
    /// </summary>
    public static void cancel(GameObject gameObject)
    {
        foreach (var d in _Tweens)
        {
            if (d.HasTarget && ReferenceEquals(d.Target, gameObject))
            {
                d.Done = true;
            }
        }
    }

    public static void cancel(RectTransform rectTransform)
    {
        cancel(rectTransform.gameObject);
    }

    /// <summary>
    /// Stops one tween by its uniqueId; an unknown or finished id does nothing.
    /// </summary>
    public static void cancel(int uniqueId, bool callOnComplete)
    {
        var d = _Tweens.Find(x => x.uniqueId == uniqueId && x.Done == false);
        if (d == null)
        {
            return;
        }
        d.Done = true;
        if (callOnComplete)
        {
            d.OnComplete?.Invoke();
        }
    }

    /// <summary>
    /// Advances the tweens that existed when the frame began, then drops the finished ones.
    /// </summary>
    internal static void Step(float deltaTime, float unscaledDeltaTime)
    {
        var count = _Tweens.Count;
        for (var i = 0; i < count; i++)
        {
            var d = _Tweens[i];
            if (d.Done)
            {
                continue;
            }
            if (d.HasTarget && d.Target == null)
            {
                d.Done = true;
                continue;
            }
            d.Advance(d.IgnoreTimeScale ? unscaledDeltaTime : deltaTime);
        }
        _Tweens.RemoveAll(x => x.Done);
    }

    private static LTDescr Add(GameObject target, float time)
    {
        if (_Driver == null)
        {
            // A new engine world (or the first tween): earlier tweens belonged to the old one.
            _Tweens.Clear();
            var go = new GameObject("~LeanTween");
            UnityEngine.Object.DontDestroyOnLoad(go);
            _Driver = go.AddComponent<LeanTweenDriver>();
        }
        var d = new LTDescr(++_LastId, target, time);
        _Tweens.Add(d);
        return d;
    }

    /// <summary>
    /// A vector from its value when the tween starts to the target, read each frame.
    /// </summary>
    private static LTDescr Vector(GameObject target, float time, Func<Vector3> get, Action<Vector3> set, Func<Vector3> to)
    {
        var d = Add(target, time);
        d.Init = () =>
        {
            var from = get();
            return r => set(Lerp(from, to(), r));
        };
        return d;
    }

    /// <summary>
    /// The alpha of a colour held by a component found when the tween starts; nothing when it
    /// is missing.
    /// </summary>
    private static LTDescr Fade<C>(GameObject target, float to, float time, Func<C> find, Func<C, Color> get, Action<C, Color> set) where C : Component
    {
        var d = Add(target, time);
        d.Init = () =>
        {
            var c = find();
            if (c == null)
            {
                return r => { };
            }
            var from = get(c).a;
            return r =>
            {
                var color = get(c);
                color.a = Lerp(from, to, r);
                set(c, color);
            };
        };
        return d;
    }

    private static float Lerp(float a, float b, float r)
    {
        return r == 0f ? a : r == 1f ? b : a + (b - a) * r;
    }

    private static Vector3 Lerp(Vector3 a, Vector3 b, float r)
    {
        return new Vector3(Lerp(a.x, b.x, r), Lerp(a.y, b.y, r), Lerp(a.z, b.z, r));
    }

    private static Color Lerp(Color a, Color b, float r)
    {
        return new Color(Lerp(a.r, b.r, r), Lerp(a.g, b.g, r), Lerp(a.b, b.b, r), Lerp(a.a, b.a, r));
    }
}

/// <summary>
/// One tween and its settings; the set* calls chain.
/// </summary>
public class LTDescr
{
    public int uniqueId { get; }

    internal readonly GameObject Target;
    internal readonly bool HasTarget;
    internal bool Done;
    internal bool IgnoreTimeScale;

    /// <summary>
    /// Runs when the tween starts (after its delay): reads the start value and returns the
    /// setter that applies an eased ratio (0 = start, 1 = end).
    /// </summary>
    internal Func<Action<float>> Init;
    internal Action<float> OnUpdateFloat;
    internal Action<Color> OnUpdateColor;
    internal Action OnComplete;

    private readonly float _Time;
    private float _Delay;
    private float _Passed;
    private Action _OnStart;
    private Action<float> _Apply;
    private Func<float, float> _Ease = t => t;
    private bool _PingPong;
    /// <summary>
    /// Round trips for ping-pong; 0 or less means forever.
    /// </summary>
    private int _Loops;
    private int _LegsDone;

    internal LTDescr(int id, GameObject target, float time)
    {
        uniqueId = id;
        Target = target;
        HasTarget = target != null;
        _Time = time;
    }

    public LTDescr setDelay(float delay)
    {
        _Delay = delay;
        return this;
    }

    public LTDescr setOnStart(Action onStart)
    {
        _OnStart = onStart;
        return this;
    }

    public LTDescr setOnUpdate(Action<float> onUpdate)
    {
        OnUpdateFloat = onUpdate;
        return this;
    }

    public LTDescr setOnUpdateColor(Action<Color> onUpdate)
    {
        OnUpdateColor = onUpdate;
        return this;
    }

    public LTDescr setOnComplete(Action onComplete)
    {
        OnComplete = onComplete;
        return this;
    }

    /// <summary>
    /// Goes to the end and back, forever.
    /// </summary>
    public LTDescr setLoopPingPong()
    {
        return setLoopPingPong(-1);
    }

    /// <summary>
    /// Goes to the end and back <paramref name="loops"/> times (negative: forever).
    /// </summary>
    public LTDescr setLoopPingPong(int loops)
    {
        _PingPong = true;
        _Loops = loops;
        return this;
    }

    public LTDescr setEaseOutSine()
    {
        _Ease = t => t >= 1f ? 1f : MathF.Sin(t * MathF.PI * 0.5f);
        return this;
    }

    /// <summary>
    /// A damped shake toward the target and past the start, ending back at the start.
    /// </summary>
    public LTDescr setEaseShake()
    {
        _Ease = t => t <= 0f || t >= 1f ? 0f : (1f - t) * MathF.Sin(t * MathF.PI * 6f);
        return this;
    }

    public LTDescr setIgnoreTimeScale(bool useUnscaledTime)
    {
        IgnoreTimeScale = useUnscaledTime;
        return this;
    }

    /// <summary>
    /// One frame: waits out the delay, starts, moves on, loops, completes.
    /// </summary>
    internal void Advance(float dt)
    {
        if (_Delay > 0f)
        {
            _Delay -= dt;
            return;
        }
        if (_Apply == null)
        {
            _Apply = Init();
            _OnStart?.Invoke();
            if (Done)
            {
                return;
            }
        }

        _Passed += dt;
        var totalLegs = _Loops > 0 ? _Loops * 2 : 0;
        while (_Passed >= _Time)
        {
            if (_PingPong && (totalLegs == 0 || _LegsDone + 1 < totalLegs) && _Time > 0f)
            {
                _Passed -= _Time;
                _LegsDone++;
                continue;
            }
            // Finished: the exact end value (a ping-pong ends back at its start), then the callback.
            Done = true;
            _Apply(_Ease(_PingPong ? 0f : 1f));
            OnComplete?.Invoke();
            return;
        }
        var ratio = _Passed / _Time;
        if (_LegsDone % 2 == 1)
        {
            ratio = 1f - ratio;
        }
        _Apply(_Ease(ratio));
    }
}

/// <summary>
/// The hidden object's behaviour that advances all tweens each frame.
/// </summary>
internal sealed class LeanTweenDriver : MonoBehaviour
{
    private void Update()
    {
        LeanTween.Step(Time.deltaTime, Time.unscaledDeltaTime);
    }
}
