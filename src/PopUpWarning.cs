using System;
using UnityEngine.UI;
using EvneLin;

/// <summary>
/// A message pop-up with a title and an OK button. Show fills it and opens it, fading in after delay seconds; onTop
/// raises it above the pop-ups already open; onClose runs when it closes.
/// </summary>
public class PopUpWarning : PopUpBase2
{
	static PopUpWarning _instance;
	public static PopUpWarning instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = Utils.FindSceneObjectsOfTypeAll<PopUpWarning>()[0];
			}
			return _instance;
		}
	}

	public Text textTitle;
	public Text textMessage;

	Action onClosed;

	public void Show(string title, string message, float delay = 0f, bool onTop = false, Action onClose = null)
	{
		textTitle.text = title;
		textMessage.text = message;
		onClosed = onClose;
		requiresTopOnOpen = onTop;
		twnAlpha_form.delay = delay;
		if (delay > 0f)
		{
			// Start the fade-in over, from hidden, so that the delay counts
			twnAlpha_form.PlayFromStart();
		}
		Open();
	}

	public override void Close()
	{
		base.Close();
		Action closed = onClosed;
		onClosed = null;
		if (closed != null)
		{
			closed();
		}
	}
}
