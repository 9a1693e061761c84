using UnityEngine;

/// <summary>
/// The highlight on the chosen avatar: Play runs its tweens from the start, PlaySelectEffect plays its select effect.
/// </summary>
public class AvatarHighlight : MonoBehaviour
{
	public ParticleSystem selectEffect;

	public void Play()
	{
		EvneLin.Utils.PlayTweens(GetComponentsInChildren<UITweener>(), true, true, false);
	}

	public void PlaySelectEffect()
	{
		selectEffect.Play(true);
	}
}
