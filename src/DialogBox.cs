using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The box the menu tutorial speaks through: Show puts a hint up, Hide takes it down; isShown tells whether it is up.
/// </summary>
public class DialogBox : MonoBehaviour
{
	public Text textContent;

	public bool isShown { get; private set; }

	public void Show(string text)
	{
		textContent.text = text;
		isShown = true;
		gameObject.SetActive(true);
	}

	public void Hide()
	{
		isShown = false;
		gameObject.SetActive(false);
	}
}
