// Stand-in for NGUI's UITweener (NGUI plug-in): a small working replacement that samples from->to over its duration.
using System.Collections.Generic;
using UnityEngine;

public abstract class UITweener : MonoBehaviour
{
    public enum Method { Linear, EaseIn, EaseOut, EaseInOut, BounceIn, BounceOut }
    public enum Style { Once, Loop, PingPong }

    // The tween whose finish callbacks are running.
    public static UITweener current;

    public Method method = Method.Linear;
    public Style style = Style.Once;
    public AnimationCurve animationCurve = new AnimationCurve(new Keyframe(0f, 0f, 0f, 1f), new Keyframe(1f, 1f, 1f, 0f));
    public bool ignoreTimeScale = true;
    public float delay;
    public float duration = 1f;
    public List<EventDelegate> onFinished = new List<EventDelegate>();

    float factor;
    float dir = 1f; // 1 plays forward (0 to 1), -1 plays in reverse
    bool begun;
    float delayLeft;

    public float tweenFactor { get { return factor; } set { factor = Mathf.Clamp01(value); } }
    public float amountPerDelta { get { return duration > 0f ? dir / duration : dir * 1000f; } }

    void Update()
    {
        float delta = ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime;
        if (!begun) { begun = true; delayLeft = delay; }
        if (delayLeft > 0f)
        {
            delayLeft -= delta;
            if (delayLeft > 0f) return;
            delta = -delayLeft;
            delayLeft = 0f;
        }
        factor += amountPerDelta * delta;
        if (style == Style.Loop)
        {
            if (factor > 1f || factor < 0f) factor -= Mathf.Floor(factor);
        }
        else if (style == Style.PingPong)
        {
            if (factor > 1f) { factor = Mathf.Clamp01(2f - factor); dir = -dir; }
            else if (factor < 0f) { factor = Mathf.Clamp01(-factor); dir = -dir; }
        }
        else if (dir > 0f ? factor >= 1f : factor <= 0f)
        {
            factor = Mathf.Clamp01(factor);
            Sample(factor, true);
            enabled = false;
            UITweener before = current;
            current = this;
            EventDelegate.Execute(onFinished);
            current = before;
            return;
        }
        Sample(factor, false);
    }

    // Applies the easing method and the curve to the factor, then sets the tweened value.
    public void Sample(float factor, bool isFinished)
    {
        float v = Mathf.Clamp01(factor);
        switch (method)
        {
            case Method.EaseIn: v = 1f - Mathf.Cos(v * Mathf.PI * 0.5f); break;
            case Method.EaseOut: v = Mathf.Sin(v * Mathf.PI * 0.5f); break;
            case Method.EaseInOut: v = (1f - Mathf.Cos(v * Mathf.PI)) * 0.5f; break;
            case Method.BounceIn: v = 1f - Bounce(1f - v); break;
            case Method.BounceOut: v = Bounce(v); break;
        }
        if (animationCurve != null) v = animationCurve.Evaluate(v);
        OnUpdate(v, isFinished);
    }

    // Rises to 1 with three smaller bounces on the way.
    static float Bounce(float t)
    {
        const float k = 7.5625f;
        if (t < 1f / 2.75f) return k * t * t;
        if (t < 2f / 2.75f) { t -= 1.5f / 2.75f; return k * t * t + 0.75f; }
        if (t < 2.5f / 2.75f) { t -= 2.25f / 2.75f; return k * t * t + 0.9375f; }
        t -= 2.625f / 2.75f;
        return k * t * t + 0.984375f;
    }

    // Plays on from the current factor in the given direction.
    public void Play(bool forward)
    {
        dir = forward ? 1f : -1f;
        enabled = true;
    }
    public void PlayForward() { Play(true); }
    public void PlayReverse() { Play(false); }
    public void Toggle() { Play(dir < 0f); }

    // Back to the start of the current direction (its delay counts again), sampled at once.
    public void ResetToBeginning()
    {
        begun = false;
        factor = dir < 0f ? 1f : 0f;
        Sample(factor, false);
    }

    // The game's own addition: restart from the beginning and play (forward unless reverse is asked).
    public void PlayFromStart(bool reverse = false)
    {
        dir = reverse ? -1f : 1f;
        ResetToBeginning();
        enabled = true;
    }

    public void SetOnFinished(EventDelegate.Callback del) { EventDelegate.Set(onFinished, del); }
    public void SetOnFinished(EventDelegate del) { EventDelegate.Set(onFinished, del); }
    public void AddOnFinished(EventDelegate.Callback del) { EventDelegate.Add(onFinished, del); }
    public void AddOnFinished(EventDelegate del) { EventDelegate.Add(onFinished, del); }
    public void RemoveOnFinished(EventDelegate del) { EventDelegate.Remove(onFinished, del); }

    protected abstract void OnUpdate(float factor, bool isFinished);
    public virtual void SetStartToCurrentValue() { }
    public virtual void SetEndToCurrentValue() { }

    // Finds or adds the tween on the object, set to play forward once from the start over the duration.
    public static T Begin<T>(GameObject go, float duration) where T : UITweener
    {
        T tween = go.GetComponent<T>();
        if (tween == null) tween = go.AddComponent<T>();
        tween.style = Style.Once;
        tween.duration = duration;
        tween.PlayFromStart();
        return tween;
    }
}
