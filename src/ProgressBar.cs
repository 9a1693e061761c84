using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A bar whose fill image shows its progress, 0 to 1. PlayAnimFill fills the bar up to its progress from empty.
/// </summary>
public class ProgressBar : MonoBehaviour
{
	const float ANIM_FILL_TIME = 0.5f;

	public Image fill;

	float _progress;
	public float progress
	{
		get
		{
			return _progress;
		}
		set
		{
			_progress = value;
			fill.fillAmount = value;
		}
	}

	public void PlayAnimFill()
	{
		fill.fillAmount = 0f;
		TweenImageFill.Begin(fill.gameObject, ANIM_FILL_TIME, _progress);
	}
}
