/*
 * Counts a Text label from one number to another and shows whole numbers only. Begin reads the
 * starting number from the label's current text, so that text must parse as a float.
 */
using UnityEngine;
using UnityEngine.UI;

[AddComponentMenu("NGUI/Tween/Tween Number")]
[RequireComponent(typeof(Text))]
public class TweenNumber : UITweener
{
    public float from = 100f;
    public float to = 100f;
    private Text txt;

    /// <summary>
    /// Holds the unrounded value, so interpolation and the getter keep fractions the label drops.
    /// </summary>
    public float currentVal;

    public Text cachedTxt
    {
        get
        {
            if (txt == null)
            {
                txt = base.GetComponent<Text>();
            }
            return txt;
        }
    }

    public float value
    {
        get
        {
            return currentVal;
        }
        set
        {
            currentVal = value;
            // FloorToInt rounds down: 5.5 shows as 5 and -0.5 as -1.
            cachedTxt.text = Mathf.FloorToInt(value).ToString();
        }
    }

    public static TweenNumber Begin(Text txt, float duration, float toVal)
    {
        float fromVal = float.Parse(txt.text);
        TweenNumber tweenNumber = UITweener.Begin<TweenNumber>(txt.gameObject, duration);
        tweenNumber.from = fromVal;
        tweenNumber.to = toVal;
        // Non-positive duration writes the final number at once and disables the tweener.
        if (duration <= 0f)
        {
            tweenNumber.Sample(1f, true);
            tweenNumber.enabled = false;
        }
        return tweenNumber;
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

    protected override void OnUpdate(float factor, bool isFinished)
    {
        // From 0 to 10 at factor 0.55 gives 5.5, which is displayed as 5.
        value = (from * (1f - factor)) + (to * factor);
    }
}
