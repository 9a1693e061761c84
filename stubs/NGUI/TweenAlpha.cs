// Stand-in for NGUI's TweenAlpha (NGUI plug-in): tweens the alpha of the object's CanvasGroup, else of its UI Graphic's color.
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Tweens the alpha of the object's CanvasGroup, or if there is none, its Graphic's color; with
/// neither, the value reads 1 and setting it does nothing.
/// </summary>
public class TweenAlpha : UITweener
{
    public float from = 1f, to = 1f;

    CanvasGroup group;
    Graphic graphic;

    void Find()
    {
        if (group == null) group = GetComponent<CanvasGroup>();
        if (group == null && graphic == null) graphic = GetComponent<Graphic>();
    }

    public float value
    {
        get
        {
            Find();
            if (group != null) return group.alpha;
            return graphic != null ? graphic.color.a : 1f;
        }
        set
        {
            Find();
            if (group != null) group.alpha = value;
            else if (graphic != null)
            {
                Color c = graphic.color;
                c.a = value;
                graphic.color = c;
            }
        }
    }

    protected override void OnUpdate(float factor, bool isFinished) { value = from + (to - from) * factor; }
    public override void SetStartToCurrentValue() { from = value; }
    public override void SetEndToCurrentValue() { to = value; }
}
