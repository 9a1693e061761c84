// Stand-in for NGUI's TweenColor (NGUI plug-in): tweens the color of the object's UI Graphic.
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Tweens the Graphic's color; without a Graphic, the value reads white and setting it does
/// nothing.
/// </summary>
public class TweenColor : UITweener
{
    public Color from = Color.white, to = Color.white;

    Graphic graphic;

    public Color value
    {
        get
        {
            if (graphic == null) graphic = GetComponent<Graphic>();
            return graphic != null ? graphic.color : Color.white;
        }
        set
        {
            if (graphic == null) graphic = GetComponent<Graphic>();
            if (graphic != null) graphic.color = value;
        }
    }

    protected override void OnUpdate(float factor, bool isFinished) { value = from + (to - from) * factor; }
    public override void SetStartToCurrentValue() { from = value; }
    public override void SetEndToCurrentValue() { to = value; }
}
