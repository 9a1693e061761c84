/*
 * A fading form tab: OpenTab activates the object and fades its CanvasGroup in, CloseTab fades it
 * out, and OnFinishClose deactivates it only once alpha is at zero.
 */
using UnityEngine;

public class FormTab : MonoBehaviour
{
	public CanvasGroup cg;
    public TweenAlpha twnAlpha_cg;

	// Use this for initialization
	protected virtual void Start ()
	{
	
	}
	
	// Update is called once per frame
	protected virtual void Update ()
	{
	
	}

	public virtual void OpenTab()
	{
		gameObject.SetActive(true);
        twnAlpha_cg.PlayForward();
	}

    public virtual void CloseTab()
    {
        twnAlpha_cg.PlayReverse();
    }

	public virtual void OnFinishClose()
	{
		if (cg.alpha <= 0f)
		{
			gameObject.SetActive(false);
		}
	}
}
