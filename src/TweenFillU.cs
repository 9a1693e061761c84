using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Image))]
[AddComponentMenu("NGUI/Tween/Tween Fill U")]
public class TweenFillU : UITweener
{
    public float from = 100f;
    private Image rectT;
    public float to = 100f;

    public Image cachedRectT
    {
        get
        {
            if (rectT == null)
            {
                rectT = GetComponent<Image>();
            }
            return rectT;
        }
    }

    public float value
    {
        get
        {
            return cachedRectT.fillAmount;
        }
        set
        {
            cachedRectT.fillAmount = value;
        }
    }

    public static TweenFillU Begin(Image rectT, float duration, float width)
    {
        TweenFillU u = UITweener.Begin<TweenFillU>(rectT.gameObject, duration);
        u.from = rectT.fillAmount;
        u.to = width;
        if (duration <= 0f)
        {
            u.Sample(1f, true);
            u.enabled = false;
        }
        return u;
    }

    protected override void OnUpdate(float factor, bool isFinished)
    {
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
