using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using EvneLin;

/// <summary>
/// A notice in the corner of the screen (an achievement unlocked, ...): Show puts up its title and content for the
/// given seconds, or takes it down. It stands in the first scene and lives on across scenes, so the notice shows in
/// the menus and in fights alike.
/// </summary>
public class CornerNotification : MonoBehaviour
{
	static CornerNotification _instance;
	public static CornerNotification instance
	{
		get
		{
			if (_instance == null)
			{
				CornerNotification[] found = Utils.FindSceneObjectsOfTypeAll<CornerNotification>();
				_instance = found.Length > 0 ? found[0] : null;
			}
			return _instance;
		}
	}

	public Text textTitle;
	public Text textContent;

	void Awake()
	{
		if (_instance != null && _instance != this)
		{
			Destroy(gameObject);
			return;
		}
		_instance = this;
		DontDestroyOnLoad(gameObject);
		// Hidden until there is something to tell
		gameObject.SetActive(false);
	}

	void OnDestroy()
	{
		if (_instance == this)
		{
			_instance = null;
		}
	}

	public void Show(bool isOn, string content, string title, float duration)
	{
		StopAllCoroutines();
		if (!isOn)
		{
			gameObject.SetActive(false);
			return;
		}
		textTitle.text = title;
		textContent.text = content;
		gameObject.SetActive(true);
		Debug.Log("Notification: " + title + " - " + content);
		StartCoroutine(HideAfter(duration));
	}

	IEnumerator HideAfter(float duration)
	{
		yield return new WaitForSecondsRealtime(duration);
		gameObject.SetActive(false);
	}
}
