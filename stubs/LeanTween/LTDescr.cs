// Stand-in for LTDescr (LeanTween tween library, DentedPixel), for building and running off-engine.
using System;
using UnityEngine;

/// <summary>
/// One running tween: what it changes, from and to which value, over how long, and its callbacks.
/// LeanTween creates it and steps it every frame; the setters return the tween for chaining.
/// </summary>
public class LTDescr
{
    internal enum Kind
    {
        Move,
        MoveLocal,
        Rotate,
        Scale,
        Alpha,
        Value
    }

    /// <summary>
    /// Seconds to wait before the tween starts; may be changed right after the tween is created.
    /// </summary>
    public float delay;

    internal Kind kind;
    internal GameObject target;
    internal CanvasGroup canvasGroup;
    internal Vector3 from;
    internal Vector3 to;
    internal float time;
    internal LeanTweenType ease;
    internal Action onComplete;
    internal Action<float> onUpdate;
    /// <summary>
    /// Number of legs to run (a ping-pong round trip is two); -1 runs until cancelled.
    /// </summary>
    internal int legs = 1;
    internal int leg;
    internal float elapsed;
    internal bool started;

    internal LTDescr(int id)
    {
        this.id = id;
    }

    public int id { get; private set; }

    public LTDescr setEase(LeanTweenType easeType)
    {
        ease = easeType;
        return this;
    }

    public LTDescr setOnComplete(Action onComplete)
    {
        this.onComplete = onComplete;
        return this;
    }

    public LTDescr setOnUpdate(Action<float> onUpdate)
    {
        this.onUpdate = onUpdate;
        return this;
    }

    /// <summary>
    /// Runs to the end value and back, loops times (0 or less: until cancelled), ending where it began.
    /// </summary>
    public LTDescr setLoopPingPong(int loops)
    {
        legs = loops > 0 ? loops * 2 : -1;
        return this;
    }
}
