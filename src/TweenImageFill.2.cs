using UnityEngine;
using UnityEngine.UI;

public class TweenImageFill : UITweener {
	public float from;

	public float to;
	
	void Awake () {
		image = GetComponent<Image>();
	}

	[System.NonSerialized]
	private Image image;
	
	protected override void OnUpdate (float factor, bool isFinished)	{
		image.fillAmount = from * (1 - factor) + to * factor;
	}
}
