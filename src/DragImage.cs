/*
 * Visual for a dragged item: one sprite feeds both the main and glow images, Drop fades it out and
 * stops the glow repeating, and OnFinishDrop destroys it once transparent.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class DragImage : MonoBehaviour
{
    public TweenAlpha twnAlpha_glow;
    public TweenAlpha twnAlpha;
    public CanvasGroup cg;
    public Image imgDrag;
    public Image imgGlow;

    public void SetImage(Sprite sprite)
    {
        imgDrag.sprite = sprite;
        imgGlow.sprite = sprite;
    }

    public void Drop()
    {
        twnAlpha.PlayFromStart();
        twnAlpha_glow.style = UITweener.Style.Once;
    }

    public void OnFinishDrop()
    {
        if (cg.alpha <= 0)
        {
            Destroy(gameObject);
        }
    }

}
