/*
 * Stand-in for LeanTween, the tweening library. Tweens run on the stand-in's frame clock: a hidden
 * runner object, kept across scene loads, advances them by Time.deltaTime in its Update. A tween
 * waits out its delay, takes its start value from the target at that moment, applies the eased
 * value each frame, applies the end value and then calls its OnComplete. Tweens of an object that
 * has been destroyed are dropped. Colour and alpha tweens set the "color" property of the target's
 * first component that has one (Image, Text...). Nothing is drawn.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

public enum LeanTweenType
{
    linear,
    easeOutQuad,
    easeOutSine,
    easeOutBack,
    easeOutElastic
}

public class LTDescr
{
    static int s_NextId;

    public readonly int id = ++s_NextId;
    public Transform trans;
    public float time;
    public float delay;
    public float passed;

    internal bool m_HasTarget;
    internal bool m_Paused;
    internal bool m_Started;
    internal LeanTweenType m_Ease = LeanTweenType.linear;
    internal Action m_Begin;
    internal Action<float> m_Apply;
    internal Action m_OnComplete;

    public LTDescr setEase(LeanTweenType easeType)
    {
        m_Ease = easeType;
        return this;
    }

    public LTDescr setDelay(float delay)
    {
        this.delay = delay;
        return this;
    }

    public LTDescr setOnComplete(Action onComplete)
    {
        m_OnComplete = onComplete;
        return this;
    }

    public LTDescr pause()
    {
        m_Paused = true;
        return this;
    }

    public LTDescr resume()
    {
        m_Paused = false;
        return this;
    }

    /// <summary>Eases a ratio between 0 and 1 the way the tween's ease type says.</summary>
    internal float Ease(float t)
    {
        switch (m_Ease)
        {
            case LeanTweenType.easeOutQuad:
                return 1f - (1f - t) * (1f - t);
            case LeanTweenType.easeOutSine:
                return Mathf.Sin(t * Mathf.PI / 2f);
            case LeanTweenType.easeOutBack:
                const float s = 1.70158f;
                float u = t - 1f;
                return 1f + u * u * ((s + 1f) * u + s);
            case LeanTweenType.easeOutElastic:
                if (t <= 0f || t >= 1f) return t;
                return Mathf.Pow(2f, -10f * t) * Mathf.Sin((t * 10f - 0.75f) * (2f * Mathf.PI / 3f)) + 1f;
            default:
                return t;
        }
    }
}

public class LeanTween
{
    static readonly List<LTDescr> s_Tweens = new List<LTDescr>();
    static GameObject s_Runner;

    /// <summary>Advances the tweens once a frame.</summary>
    class Runner : MonoBehaviour
    {
        void Update()
        {
            LeanTween.update(Time.deltaTime);
        }
    }

    /// <summary>Sets how many tweens may run at once; the stand-in has no limit.</summary>
    public static void init(int maxSimultaneousTweens)
    {
        MakeRunner();
    }

    static void update(float deltaTime)
    {
        foreach (var t in s_Tweens.ToArray())
        {
            if (!s_Tweens.Contains(t) || t.m_Paused) continue;
            if (t.m_HasTarget && t.trans == null)
            {
                s_Tweens.Remove(t);
                continue;
            }
            t.passed += deltaTime;
            if (t.passed < t.delay) continue;
            // In this stub, an exception thrown by a tween's begin, apply or completion step is
            // logged, and that tween is dropped while the others run on. LeanTween's own update
            // does not catch such exceptions.
            try
            {
                if (!t.m_Started)
                {
                    t.m_Started = true;
                    if (t.m_Begin != null) t.m_Begin();
                }
                float ratio = t.time <= 0f ? 1f : Mathf.Clamp01((t.passed - t.delay) / t.time);
                if (t.m_Apply != null) t.m_Apply(ratio >= 1f ? 1f : t.Ease(ratio));
                if (ratio < 1f) continue;
                s_Tweens.Remove(t);
                if (t.m_OnComplete != null) t.m_OnComplete();
            }
            catch (Exception e)
            {
                s_Tweens.Remove(t);
                Debug.LogException(e);
            }
        }
    }

    /// <summary>Queues a tween; the runner is made again when a scene change or reset took it away.</summary>
    static LTDescr Add(LTDescr tween)
    {
        MakeRunner();
        s_Tweens.Add(tween);
        return tween;
    }

    static void MakeRunner()
    {
        if (s_Runner != null) return;
        s_Tweens.Clear();
        s_Runner = new GameObject("~LeanTween");
        s_Runner.hideFlags = HideFlags.HideAndDontSave;
        s_Runner.AddComponent<Runner>();
        UnityEngine.Object.DontDestroyOnLoad(s_Runner);
    }

    static LTDescr Tween(Transform trans, float time, Action begin, Action<float> apply)
    {
        return Add(new LTDescr { trans = trans, m_HasTarget = true, time = time, m_Begin = begin, m_Apply = apply });
    }

    static LTDescr TweenVector(Transform trans, float time, Func<Vector3> get, Action<Vector3> set, Vector3 to)
    {
        Vector3 from = Vector3.zero;
        return Tween(trans, time, () => from = get(), r => set(from + (to - from) * r));
    }

    static LTDescr TweenColor(GameObject go, float time, Color to, bool alphaOnly, bool text)
    {
        Component target = null;
        PropertyInfo color = null;
        foreach (var c in go.GetComponents<Component>())
        {
            var p = c.GetType().GetProperty("color", typeof(Color));
            if (p == null || !p.CanWrite) continue;
            if (text && c.GetType().GetProperty("text") == null) continue;
            target = c;
            color = p;
            break;
        }
        Color from = Color.clear;
        return Tween(go.transform, time, () =>
        {
            if (target != null) from = (Color)color.GetValue(target);
            if (alphaOnly) to = new Color(from.r, from.g, from.b, to.a);
        }, r =>
        {
            if (target != null) color.SetValue(target, Color.Lerp(from, to, r));
        });
    }

    public static LTDescr move(GameObject gameObject, Vector3 to, float time)
    {
        var t = gameObject.transform;
        return TweenVector(t, time, () => t.position, v => t.position = v, to);
    }

    /// <summary>Moves a UI element's anchored position.</summary>
    public static LTDescr move(RectTransform rectTrans, Vector3 to, float time)
    {
        // This stub tweens the RectTransform's localPosition. LeanTween's RectTransform overload
        // of move tweens anchoredPosition3D instead.
        return TweenVector(rectTrans, time, () => rectTrans.localPosition, v => rectTrans.localPosition = v, to);
    }

    public static LTDescr moveLocal(GameObject gameObject, Vector3 to, float time)
    {
        var t = gameObject.transform;
        return TweenVector(t, time, () => t.localPosition, v => t.localPosition = v, to);
    }

    public static LTDescr moveLocalY(GameObject gameObject, float to, float time)
    {
        var t = gameObject.transform;
        float from = 0f;
        return Tween(t, time, () => from = t.localPosition.y,
            r => t.localPosition = new Vector3(t.localPosition.x, from + (to - from) * r, t.localPosition.z));
    }

    public static LTDescr scale(GameObject gameObject, Vector3 to, float time)
    {
        var t = gameObject.transform;
        return TweenVector(t, time, () => t.localScale, v => t.localScale = v, to);
    }

    public static LTDescr scale(RectTransform rectTrans, Vector3 to, float time)
    {
        return TweenVector(rectTrans, time, () => rectTrans.localScale, v => rectTrans.localScale = v, to);
    }

    public static LTDescr scaleY(GameObject gameObject, float to, float time)
    {
        var t = gameObject.transform;
        float from = 0f;
        return Tween(t, time, () => from = t.localScale.y,
            r => t.localScale = new Vector3(t.localScale.x, from + (to - from) * r, t.localScale.z));
    }

    /// <summary>Turns the object's local z angle to the one given, the short way round.</summary>
    public static LTDescr rotateZ(GameObject gameObject, float to, float time)
    {
        var t = gameObject.transform;
        float from = 0f;
        float turn = 0f;
        return Tween(t, time, () =>
        {
            from = t.localEulerAngles.z;
            turn = Mathf.Repeat(to - from + 180f, 360f) - 180f;
        }, r =>
        {
            var e = t.localEulerAngles;
            t.localEulerAngles = new Vector3(e.x, e.y, from + turn * r);
        });
    }

    /// <summary>Turns the object by the given degrees about a local axis.</summary>
    public static LTDescr rotateAround(GameObject gameObject, Vector3 axis, float add, float time)
    {
        var t = gameObject.transform;
        Quaternion from = Quaternion.identity;
        return Tween(t, time, () => from = t.localRotation, r => t.localRotation = from * Quaternion.AngleAxis(add * r, axis));
    }

    public static LTDescr alpha(RectTransform rectTrans, float to, float time)
    {
        return TweenColor(rectTrans.gameObject, time, new Color(0f, 0f, 0f, to), true, false);
    }

    public static LTDescr alphaText(RectTransform rectTransform, float to, float time)
    {
        return TweenColor(rectTransform.gameObject, time, new Color(0f, 0f, 0f, to), true, true);
    }

    public static LTDescr textColor(RectTransform rectTransform, Color to, float time)
    {
        return TweenColor(rectTransform.gameObject, time, to, false, true);
    }

    public static LTDescr color(RectTransform rectTrans, Color to, float time)
    {
        return TweenColor(rectTrans.gameObject, time, to, false, false);
    }

    public static LTDescr delayedCall(float delayTime, Action callback)
    {
        return Add(new LTDescr { time = delayTime, m_OnComplete = callback });
    }

    /// <summary>Calls back after the delay unless the object has been destroyed by then.</summary>
    public static LTDescr delayedCall(GameObject gameObject, float delayTime, Action callback)
    {
        return Add(new LTDescr { trans = gameObject.transform, m_HasTarget = true, time = delayTime, m_OnComplete = callback });
    }

    /// <summary>Stops every tween of the object without completing it.</summary>
    public static void cancel(GameObject gameObject)
    {
        s_Tweens.RemoveAll(t => t.m_HasTarget && t.trans == gameObject.transform);
    }

    public static void cancel(int uniqueId)
    {
        cancel(uniqueId, false);
    }

    public static void cancel(int uniqueId, bool callOnComplete)
    {
        var tween = s_Tweens.Find(t => t.id == uniqueId);
        if (tween == null) return;
        s_Tweens.Remove(tween);
        if (callOnComplete && tween.m_OnComplete != null) tween.m_OnComplete();
    }

    public static void resume(GameObject gameObject)
    {
        foreach (var t in s_Tweens)
            if (t.m_HasTarget && t.trans == gameObject.transform) t.m_Paused = false;
    }

    public static void pauseAll()
    {
        foreach (var t in s_Tweens) t.m_Paused = true;
    }

    public static void resumeAll()
    {
        foreach (var t in s_Tweens) t.m_Paused = false;
    }
}
