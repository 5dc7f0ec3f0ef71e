// Stand-in for LeanTween (LeanTween tween library, DentedPixel), for building and running off-engine.
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Starts tweens and steps them once a frame by Time.deltaTime through a hidden driver object.
/// Each step applies the eased value (position, local position, euler rotation, scale, CanvasGroup
/// alpha or just the callback), then calls onUpdate; at the end the final value is applied and
/// onComplete is called. A tween whose GameObject was destroyed ends without callbacks.
/// </summary>
public static class LeanTween
{
    private static readonly List<LTDescr> tweens = new List<LTDescr>();
    private static int lastId;
    private static GameObject driverObject;

    public static LTDescr move(GameObject gameObject, Vector3 to, float time)
    {
        return Add(LTDescr.Kind.Move, gameObject, null, to, time);
    }

    public static LTDescr moveLocal(GameObject gameObject, Vector3 to, float time)
    {
        return Add(LTDescr.Kind.MoveLocal, gameObject, null, to, time);
    }

    public static LTDescr rotate(GameObject gameObject, Vector3 toEulerAngles, float time)
    {
        return Add(LTDescr.Kind.Rotate, gameObject, null, toEulerAngles, time);
    }

    public static LTDescr scale(GameObject gameObject, Vector3 to, float time)
    {
        return Add(LTDescr.Kind.Scale, gameObject, null, to, time);
    }

    public static LTDescr alphaCanvas(CanvasGroup canvasGroup, float to, float time)
    {
        return Add(LTDescr.Kind.Alpha, canvasGroup.gameObject, canvasGroup, new Vector3(to, 0f, 0f), time);
    }

    /// <summary>
    /// Tweens a number from one value to another; setOnUpdate receives it each frame.
    /// </summary>
    public static LTDescr value(GameObject gameObject, float from, float to, float time)
    {
        LTDescr tween = Add(LTDescr.Kind.Value, gameObject, null, new Vector3(to, 0f, 0f), time);
        tween.from = new Vector3(from, 0f, 0f);
        return tween;
    }

    public static LTDescr value(GameObject gameObject, Action<float> onUpdate, float from, float to, float time)
    {
        return value(gameObject, from, to, time).setOnUpdate(onUpdate);
    }

    /// <summary>
    /// True while the tween with this id is waiting for its delay or running.
    /// </summary>
    public static bool isTweening(int id)
    {
        return tweens.Exists(t => t.id == id);
    }

    /// <summary>
    /// Stops the tween where it is, without calling onComplete.
    /// </summary>
    public static void cancel(int id)
    {
        tweens.RemoveAll(t => t.id == id);
    }

    /// <summary>
    /// Stops every tween on this object where it is, without calling onComplete.
    /// </summary>
    public static void cancel(GameObject gameObject)
    {
        tweens.RemoveAll(t => t.target == gameObject);
    }

    private static LTDescr Add(LTDescr.Kind kind, GameObject gameObject, CanvasGroup canvasGroup, Vector3 to, float time)
    {
        if (driverObject == null)
        {
            driverObject = new GameObject("~LeanTween");
            UnityEngine.Object.DontDestroyOnLoad(driverObject);
            driverObject.AddComponent<Driver>();
        }

        // Ids start at 1: callers keep 0 to mean "no tween".
        LTDescr tween = new LTDescr(++lastId);
        tween.kind = kind;
        tween.target = gameObject;
        tween.canvasGroup = canvasGroup;
        tween.to = to;
        tween.time = time;
        tweens.Add(tween);
        return tween;
    }

    private static void StepAll(float deltaTime)
    {
        foreach (LTDescr tween in tweens.ToArray())
        {
            // A callback earlier in this frame may have cancelled it.
            if (!tweens.Contains(tween))
                continue;
            if (tween.target == null || (tween.kind == LTDescr.Kind.Alpha && tween.canvasGroup == null))
            {
                tweens.Remove(tween);
                continue;
            }

            float step = deltaTime;
            if (tween.delay > 0f)
            {
                tween.delay -= step;
                if (tween.delay > 0f)
                    continue;
                step = -tween.delay;
                tween.delay = 0f;
            }

            if (!tween.started)
                Begin(tween);

            Step(tween, step);
        }
    }

    /// <summary>
    /// Takes the start value from the object when the tween starts (after its delay).
    /// </summary>
    private static void Begin(LTDescr tween)
    {
        tween.started = true;
        Transform transform = tween.target.transform;
        switch (tween.kind)
        {
            case LTDescr.Kind.Move:
                tween.from = transform.position;
                break;
            case LTDescr.Kind.MoveLocal:
                tween.from = transform.localPosition;
                break;
            case LTDescr.Kind.Scale:
                tween.from = transform.localScale;
                break;
            case LTDescr.Kind.Rotate:
                // Each axis turns the short way round.
                Vector3 from = transform.eulerAngles;
                tween.from = from;
                tween.to = new Vector3(from.x + DeltaAngle(from.x, tween.to.x), from.y + DeltaAngle(from.y, tween.to.y), from.z + DeltaAngle(from.z, tween.to.z));
                break;
            case LTDescr.Kind.Alpha:
                tween.from = new Vector3(tween.canvasGroup.alpha, 0f, 0f);
                break;
        }
    }

    private static void Step(LTDescr tween, float step)
    {
        if (tween.time <= 0f && tween.legs > 0)
            tween.leg = tween.legs - 1;

        tween.elapsed += step;
        while (tween.time > 0f && tween.elapsed >= tween.time && (tween.legs < 0 || tween.leg < tween.legs - 1))
        {
            tween.elapsed -= tween.time;
            tween.leg++;
        }

        bool finished = tween.legs >= 0 && tween.leg >= tween.legs - 1 && tween.elapsed >= tween.time;
        float ratio = (finished || tween.time <= 0f) ? 1f : tween.elapsed / tween.time;
        float eased = Ease(tween.ease, ratio);
        // Odd legs of a ping-pong run back to the start value.
        bool back = tween.leg % 2 == 1;
        float progress = back ? 1f - eased : eased;
        Vector3 value = Lerp(tween.from, tween.to, progress);

        Transform transform = tween.target.transform;
        switch (tween.kind)
        {
            case LTDescr.Kind.Move:
                transform.position = value;
                break;
            case LTDescr.Kind.MoveLocal:
                transform.localPosition = value;
                break;
            case LTDescr.Kind.Scale:
                transform.localScale = value;
                break;
            case LTDescr.Kind.Rotate:
                transform.eulerAngles = value;
                break;
            case LTDescr.Kind.Alpha:
                tween.canvasGroup.alpha = value.x;
                break;
        }

        // Number tweens and alpha report their value; transform tweens their progress from 0 to 1.
        if (tween.onUpdate != null)
            tween.onUpdate((tween.kind == LTDescr.Kind.Value || tween.kind == LTDescr.Kind.Alpha) ? value.x : progress);

        if (finished)
        {
            tweens.Remove(tween);
            if (tween.onComplete != null)
                tween.onComplete();
        }
    }

    private static Vector3 Lerp(Vector3 a, Vector3 b, float t)
    {
        return new Vector3(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t, a.z + (b.z - a.z) * t);
    }

    private static float DeltaAngle(float from, float to)
    {
        float delta = (to - from) % 360f;
        if (delta > 180f)
            delta -= 360f;
        else if (delta < -180f)
            delta += 360f;
        return delta;
    }

    private static float Ease(LeanTweenType type, float t)
    {
        switch (type)
        {
            case LeanTweenType.easeInCubic:
                return t * t * t;
            case LeanTweenType.easeOutCubic:
                t -= 1f;
                return t * t * t + 1f;
            case LeanTweenType.easeInQuart:
                return t * t * t * t;
            case LeanTweenType.easeOutQuart:
                t -= 1f;
                return 1f - t * t * t * t;
            default:
                return t;
        }
    }

    /// <summary>
    /// The hidden object's component: steps every tween once a frame.
    /// </summary>
    private sealed class Driver : MonoBehaviour
    {
        private void Update()
        {
            StepAll(Time.deltaTime);
        }
    }
}
