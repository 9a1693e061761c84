/*
 * Tweens an Image's fillAmount through the UITweener base, which supplies the factor passed to
 * OnUpdate. Begin starts the tween from the image's current fill.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Image))]
[AddComponentMenu("NGUI/Tween/Tween Fill U")]
public class TweenFillU : UITweener
{
    public float from = 100f;
    private Image image;
    public float to = 100f;

    public Image cachedImage
    {
        get
        {
            if (image == null)
            {
                image = GetComponent<Image>();
            }
            return image;
        }
    }

    public float value
    {
        get
        {
            return cachedImage.fillAmount;
        }
        set
        {
            cachedImage.fillAmount = value;
        }
    }

    public static TweenFillU Begin(Image image, float duration, float fill)
    {
        TweenFillU u = UITweener.Begin<TweenFillU>(image.gameObject, duration);
        u.from = image.fillAmount;
        u.to = fill;
        // A non-positive duration jumps straight to the end value and disables the tweener instead
        // of animating.
        if (duration <= 0f)
        {
            u.Sample(1f, true);
            u.enabled = false;
        }
        return u;
    }

    protected override void OnUpdate(float factor, bool isFinished)
    {
        // Linear blend: from 0.2 to 1 at factor 0.5 gives 0.6.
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

    /// <summary>
    /// Unlike the Assume items above, these copy the live fill into the endpoints rather than
    /// writing to the image.
    /// </summary>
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
