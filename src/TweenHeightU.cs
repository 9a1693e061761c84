/*
 * Tweens a RectTransform's height, stored as sizeDelta.y, through the UITweener base, and Begin
 * starts from the current height. sizeDelta.y equals the real height only when the vertical
 * anchors coincide. Otherwise it is a size offset relative to the anchors.
 */
using UnityEngine;

[RequireComponent(typeof(RectTransform))]
[AddComponentMenu("NGUI/Tween/Tween Height U")]
public class TweenHeightU : UITweener
{
    public float from = 100f;
    private RectTransform rectT;
    public float to = 100f;

    public RectTransform cachedRectT
    {
        get
        {
            if (rectT == null)
            {
                rectT = GetComponent<RectTransform>();
            }
            return rectT;
        }
    }

    public float value
    {
        get
        {
            return cachedRectT.sizeDelta.y;
        }
        set
        {
            // Rebuilds sizeDelta because it is a struct, and the width is carried over unchanged.
            cachedRectT.sizeDelta = new Vector2(cachedRectT.sizeDelta.x, value);
        }
    }

    public static TweenHeightU Begin(RectTransform rectT, float duration, float height)
    {
        TweenHeightU u = UITweener.Begin<TweenHeightU>(rectT.gameObject, duration);
        u.from = rectT.sizeDelta.y;
        u.to = height;
        // Zero or negative duration applies the final height at once and disables the tweener.
        if (duration <= 0f)
        {
            u.Sample(1f, true);
            u.enabled = false;
        }
        return u;
    }

    protected override void OnUpdate(float factor, bool isFinished)
    {
        // From 100 to 300 at factor 0.25 gives 150.
        value = (from * (1f - factor)) + (to * factor);
    }

    [ContextMenu("Assume value of 'From'")]
    private void SetCurrentValueToStart()
    {
        value = from;
    }

    [ContextMenu("Assume value of 'To'")]
    private void SetCurrentValueToEnd()
    {
        value = to;
    }

    [ContextMenu("Set 'From' to current value")]
    public override void SetStartToCurrentValue()
    {
        from = value;
    }

    [ContextMenu("Set 'To' to current value")]
    public override void SetEndToCurrentValue()
    {
        to = value;
    }
}
