using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The button that offers a reward for watching a video: its title, the time until the video can be watched, and
/// Activate, which makes it clickable while the reward is available.
/// </summary>
public class ButtonVideoReward : MonoBehaviour
{
	public Text txtTitle;
	public Text txtTime;
	public Button btn;
	public bool isActivated;

	public void Activate(bool isActive)
	{
		isActivated = isActive;
		btn.interactable = isActive;
	}
}
