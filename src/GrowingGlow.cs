/*
 * Glow image that starts fully transparent and, on Play, restarts its alpha and scale tweens
 * together, looking up the Image and tweens on its own object when they are not assigned.
 */
using UnityEngine;
using UnityEngine.UI;

public class GrowingGlow : MonoBehaviour
{
	public TweenAlpha twnAlpha;
    public TweenScale twnScale;
    public Image img;

    void Awake()
    {
		if (img == null)
		{
			img = GetComponent<Image>();
		}
		img.SetAlpha(0f);
    }

	// Use this for initialization
	void Start ()
	{
	
	}
	
	// Update is called once per frame
	void Update ()
	{
	
	}

    public void Play()
    {
		if (twnAlpha == null)
		{
			twnAlpha = GetComponent<TweenAlpha>();
		}

		if (twnScale == null)
		{
			twnScale = GetComponent<TweenScale>();
		}

        twnAlpha.PlayFromStart();
        twnScale.PlayFromStart();
    }
}
