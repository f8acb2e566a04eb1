// Replacement for the LeanTween tweening library: tweens really interpolate over frames, driven by one LeanTween component.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public enum LeanTweenType
{
    linear, easeOutQuad, easeInQuad, easeInOutQuad, easeInSine, easeOutSine, easeInOutSine
}

public class LTDescr
{
    private static int _nextId;

    internal readonly int _id = ++_nextId;
    internal float _time;
    internal float _passed;
    internal float _delay;
    internal float _from;
    internal float _to;
    internal bool _started;
    internal bool _pingPong;
    internal Func<float> _getter;
    internal Action<float> _setter;
    internal GameObject _owner;
    internal Action _onComplete;
    internal Action<float> _onUpdate;
    internal LeanTweenType _ease = LeanTweenType.linear;

    public int uniqueId => _id;

    public LTDescr setOnComplete(Action onComplete) { _onComplete = onComplete; return this; }
    public LTDescr setOnUpdate(Action<float> onUpdate) { _onUpdate = onUpdate; return this; }
    public LTDescr setEase(LeanTweenType ease) { _ease = ease; return this; }
    public LTDescr setEaseOutQuad() => setEase(LeanTweenType.easeOutQuad);
    public LTDescr setEaseOutSine() => setEase(LeanTweenType.easeOutSine);
    public LTDescr setDelay(float delay) { _delay = delay; return this; }
    public LTDescr setLoopPingPong() { _pingPong = true; return this; }

    internal static float Ease(LeanTweenType ease, float t)
    {
        switch (ease)
        {
            case LeanTweenType.easeInQuad: return t * t;
            case LeanTweenType.easeOutQuad: return t * (2 - t);
            case LeanTweenType.easeInOutQuad: return t < .5f ? 2 * t * t : -1 + (4 - 2 * t) * t;
            case LeanTweenType.easeInSine: return 1 - Mathf.Cos(t * Mathf.PI / 2);
            case LeanTweenType.easeOutSine: return Mathf.Sin(t * Mathf.PI / 2);
            case LeanTweenType.easeInOutSine: return -(Mathf.Cos(Mathf.PI * t) - 1) / 2;
            default: return t;
        }
    }

    /// <summary>Advances by dt; true once the tween is over.</summary>
    internal bool Tick(float dt)
    {
        if (_owner is object && _owner == null)
        {
            return true;
        }
        if (_delay > 0)
        {
            _delay -= dt;
            if (_delay > 0)
            {
                return false;
            }
            dt = -_delay;
        }
        if (!_started)
        {
            _started = true;
            if (_getter != null)
            {
                _from = _getter();
            }
        }
        _passed += dt;
        float t = _time <= 0 ? 1 : Mathf.Clamp01(_passed / _time);
        if (_pingPong && _time > 0)
        {
            // Each leg lasts the tween's time: there and back again, forever.
            float legs = _passed / _time;
            t = (int)legs % 2 == 0 ? legs % 1 : 1 - legs % 1;
        }
        float value = _from + (_to - _from) * Ease(_ease, t);
        _setter?.Invoke(value);
        _onUpdate?.Invoke(value);
        if (!_pingPong && t >= 1)
        {
            _onComplete?.Invoke();
            return true;
        }
        return false;
    }
}

public class LeanTween : MonoBehaviour
{
    private static LeanTween _instance;
    /// <summary>
    /// The list has no size limit, whereas the real LeanTween keeps a fixed number of tween slots,
    /// set through init, and logs an error when they run out.
    /// </summary>
    private static readonly List<LTDescr> _tweens = new List<LTDescr>();

    public static void init()
    {
        if (_instance == null)
        {
            _tweens.Clear();
            var go = new GameObject("~LeanTween");
            DontDestroyOnLoad(go);
            _instance = go.AddComponent<LeanTween>();
        }
    }

    private static LTDescr Add(GameObject owner, float from, Func<float> getter, Action<float> setter, float to, float time)
    {
        init();
        var tween = new LTDescr { _owner = owner, _from = from, _getter = getter, _setter = setter, _to = to, _time = time };
        _tweens.Add(tween);
        return tween;
    }

    /// <summary>Fades the UI graphics of the rect and its children.</summary>
    public static LTDescr alpha(RectTransform rectTrans, float to, float time) =>
        Fade(rectTrans.gameObject, rectTrans.GetComponentsInChildren<Graphic>(true), g => g.color, (g, c) => g.color = c, to, time);

    /// <summary>Fades the sprite renderers of the object and its children.</summary>
    public static LTDescr alpha(GameObject gameObject, float to, float time) =>
        Fade(gameObject, gameObject.GetComponentsInChildren<SpriteRenderer>(true), r => r.color, (r, c) => r.color = c, to, time);

    /// <summary>Tweens the alpha of every target, starting from the first one's.</summary>
    private static LTDescr Fade<T>(GameObject owner, T[] targets, Func<T, Color> getColor, Action<T, Color> setColor, float to, float time)
    {
        return Add(owner, 0, () => targets.Length > 0 ? getColor(targets[0]).a : 1, a =>
        {
            foreach (var target in targets)
            {
                var c = getColor(target);
                c.a = a;
                setColor(target, c);
            }
        }, to, time);
    }

    public static LTDescr move(GameObject gameObject, Vector3 to, float time)
    {
        Vector3 start = Vector3.zero;
        var tween = Add(gameObject, 0, null, t => gameObject.transform.position = Vector3.LerpUnclamped(start, to, t), 1, time);
        tween._getter = () =>
        {
            start = gameObject.transform.position;
            return 0;
        };
        return tween;
    }

    public static LTDescr value(float from, float to, float time) => Add(null, from, null, null, to, time);

    public static LTDescr value(GameObject gameObject, Action<float> callOnUpdate, float from, float to, float time) => Add(gameObject, from, null, callOnUpdate, to, time);

    public static void cancel(int uniqueId) => _tweens.RemoveAll(t => t._id == uniqueId);

    protected virtual void Update()
    {
        foreach (var tween in _tweens.ToArray())
        {
            if (_tweens.Contains(tween) && tween.Tick(Time.deltaTime))
            {
                _tweens.Remove(tween);
            }
        }
    }

    protected virtual void OnDestroy()
    {
        if (_instance == this)
        {
            _tweens.Clear();
            _instance = null;
        }
    }
}
