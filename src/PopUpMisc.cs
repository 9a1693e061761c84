using UnityEngine;
using UnityEngine.UI;
using System;

/// <summary>
/// The first UI generation's message pop-up: a title and a text, with a single button, or two when a callback hears the
/// answer. The callback hears yes or no from the two buttons, and no when the single button closes the pop-up.
/// PopUpUnlock is one that also shows a hero.
/// </summary>
public class PopUpMisc : PopUpBase
{
	public Transform container;
	public Action<bool> Answer;
	public Text txtTitle;
	public Text txtDesc;
	public GameObject singleButtonObj;

	public override void Close()
	{
		base.Close();

		if(Answer != null && singleButtonObj.activeSelf)
		{
			Answer(false);
		}
	}

	public override void OnClickYes()
	{
		Reply(true);
	}

	public override void OnClickNo()
	{
		Reply(false);
	}

	// Closes, then gives the two buttons' answer.
	void Reply(bool isYes)
	{
		Action<bool> answer = singleButtonObj.activeSelf ? null : Answer;
		if(isYes)
		{
			base.OnClickYes();
		}
		else
		{
			base.OnClickNo();
		}
		if(answer != null)
		{
			answer(isYes);
		}
	}

	void OnDisable()
	{
		Answer = null;
	}

	public void ShowPopUp(string title, string desc, Action<bool> callback = null, bool centerized = false, float zoom = 1, Vector2 pos = default(Vector2), bool forceOneButton = false)
	{
		if(!string.IsNullOrEmpty(title))
		{
			txtTitle.text = title;
		}
		else
		{
			txtTitle.text = string.Empty;
		}

		txtDesc.text = desc;

		Answer = callback;

		if(callback == null || forceOneButton)
		{
			singleButtonObj.SetActive(true);
		}
		else
		{
			singleButtonObj.SetActive(false);
		}

		if(centerized)
		{
			txtDesc.alignment = TextAnchor.UpperCenter;
		}
		else
		{
			txtDesc.alignment = TextAnchor.UpperLeft;
		}

		transform.localScale = Vector3.one * zoom;
		
		if(pos != default(Vector2))
		{
			container.position = new Vector3(pos.x, pos.y, transform.position.z);
		}
		else
		{
			container.localPosition = Vector3.zero;
		}

		Open();
	}
}
