using System;
using UnityEngine.UI;
using EvneLin;

/// <summary>
/// A question pop-up with YES and NO buttons. Show fills it and opens it, fading in after delay seconds; the button
/// pressed closes it and gives the answer to onAnswer.
/// </summary>
public class PopUpYesNo : PopUpBase2
{
	static PopUpYesNo _instance;
	public static PopUpYesNo instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = Utils.FindSceneObjectsOfTypeAll<PopUpYesNo>()[0];
			}
			return _instance;
		}
	}

	public Text textTitle;
	public Text textMessage;

	Action<bool> answerCallback;

	public void Show(string title, string message, float delay, Action<bool> onAnswer)
	{
		textTitle.text = title;
		textMessage.text = message;
		answerCallback = onAnswer;
		twnAlpha_form.delay = delay;
		if (delay > 0f)
		{
			// Start the fade-in over, from hidden, so that the delay counts
			twnAlpha_form.PlayFromStart();
		}
		Open();
	}

	public void ButtonYes()
	{
		Answer(true);
	}

	public void ButtonNo()
	{
		Answer(false);
	}

	void Answer(bool yes)
	{
		Action<bool> callback = answerCallback;
		answerCallback = null;
		Close();
		if (callback != null)
		{
			callback(yes);
		}
	}
}
