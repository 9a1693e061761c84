using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using EvneLin;

/// <summary>
/// The notice of account exp gained: what it was for, the exp added, and the account level bar filling from the old
/// exp to the new one. It stays up for the given seconds. Like CornerNotification it stands in the first scene and
/// lives on across scenes.
/// </summary>
public class AccExpNotification : MonoBehaviour
{
	const float FILL_TIME = 1f;

	static AccExpNotification _instance;
	public static AccExpNotification instance
	{
		get
		{
			if (_instance == null)
			{
				AccExpNotification[] found = Utils.FindSceneObjectsOfTypeAll<AccExpNotification>();
				_instance = found.Length > 0 ? found[0] : null;
			}
			return _instance;
		}
	}

	public Text textTitle;
	public Text textReason;
	public Text textExp;
	public Text textLevel;
	public Image imgExpBar;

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

	/// <summary>
	/// Shows toAdd exp gained for acType on top of curExp (a null title shows the default one), for duration seconds;
	/// isOn false takes the notice down.
	/// </summary>
	public void Show(string title, bool isOn, AccountExpType acType, int index, int toAdd, int curExp, float duration)
	{
		StopAllCoroutines();
		if (!isOn)
		{
			gameObject.SetActive(false);
			return;
		}
		textTitle.text = string.IsNullOrEmpty(title) ? "ACCOUNT EXP" : title;
		textReason.text = GetReason(acType);
		textExp.text = "+" + toAdd + " EXP";
		gameObject.SetActive(true);
		ShowExp(curExp);
		Debug.Log("Account exp +" + toAdd + " for " + acType + ": " + curExp + " -> " + (curExp + toAdd));
		StartCoroutine(FillAndHide(curExp, curExp + toAdd, duration));
	}

	string GetReason(AccountExpType acType)
	{
		switch (acType)
		{
		case AccountExpType.doneDailyQuest:
			return "DAILY QUEST DONE";
		case AccountExpType.doneAchievement:
			return "ACHIEVEMENT DONE";
		case AccountExpType.winFight:
			return "FIGHT WON";
		default:
			return acType.ToString().ToUpper();
		}
	}

	void ShowExp(float exp)
	{
		float level = ConfigManager.GetAccountLevel(Mathf.FloorToInt(exp));
		textLevel.text = "LV. " + Mathf.FloorToInt(level);
		imgExpBar.fillAmount = level - Mathf.FloorToInt(level);
	}

	IEnumerator FillAndHide(int fromExp, int toExp, float duration)
	{
		float time = 0f;
		while (time < FILL_TIME)
		{
			yield return null;
			time += Time.unscaledDeltaTime;
			ShowExp(Mathf.Lerp(fromExp, toExp, time / FILL_TIME));
		}
		ShowExp(toExp);
		if (duration > FILL_TIME)
		{
			yield return new WaitForSecondsRealtime(duration - FILL_TIME);
		}
		gameObject.SetActive(false);
	}
}
