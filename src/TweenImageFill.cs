/*
 * Tweens an Image's fillAmount through the UITweener base. Begin takes a GameObject and reads the
 * start fill through the returned tweener's cached Image.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Image))]
[AddComponentMenu("NGUI/Tween/Tween Image Fill")]
public class TweenImageFill : UITweener
{
    public float from = 1f;
    private Image mImg;
    public float to = 1f;

    public Image cachedImage
    {
        get
        {
            if (mImg == null)
            {
                mImg = GetComponent<Image>();
            }
            return mImg;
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

    public static TweenImageFill Begin(GameObject go, float duration, float to)
    {
        TweenImageFill fill = UITweener.Begin<TweenImageFill>(go, duration);
        // Read after the tweener exists, since value goes through its cached Image.
        fill.from = fill.value;
        fill.to = to;
        // Non-positive duration snaps to the end fill and disables the tweener.
        if (duration <= 0f)
        {
            fill.Sample(1f, true);
            fill.enabled = false;
        }
        return fill;
    }

    protected override void OnUpdate(float factor, bool isFinished)
    {
        // Unity keeps fillAmount within 0 to 1, so blended values outside that range are clamped.
        value = (from * (1f - factor)) + (to * factor);
    }

    public override void SetEndToCurrentValue()
    {
        to = value;
    }

    public override void SetStartToCurrentValue()
    {
        from = value;
    }
}
