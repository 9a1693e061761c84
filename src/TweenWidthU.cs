/*
 * Tweens a RectTransform's width, stored as sizeDelta.x, through the UITweener base, and Begin
 * starts from the current width. sizeDelta.x is the true width only when the horizontal anchors
 * coincide. With stretched anchors it is an offset from the anchor span.
 */
using UnityEngine;

[AddComponentMenu("NGUI/Tween/Tween Width U")]
[RequireComponent(typeof(RectTransform))]
public class TweenWidthU : UITweener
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
            return cachedRectT.sizeDelta.x;
        }
        set
        {
            // sizeDelta is a struct, so a new vector is assigned, keeping the height.
            cachedRectT.sizeDelta = new Vector2(value, cachedRectT.sizeDelta.y);
        }
    }

    public static TweenWidthU Begin(RectTransform rectT, float duration, float width)
    {
        TweenWidthU u = UITweener.Begin<TweenWidthU>(rectT.gameObject, duration);
        u.from = rectT.sizeDelta.x;
        u.to = width;
        // Zero or negative duration sets the final width immediately and disables the tweener.
        if (duration <= 0f)
        {
            u.Sample(1f, true);
            u.enabled = false;
        }
        return u;
    }

    protected override void OnUpdate(float factor, bool isFinished)
    {
        // From 50 to 150 at factor 0.5 gives 100.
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
