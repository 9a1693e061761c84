/*
 * Runs a gift-box picker: opening fades the form in from transparent, hides the characters,
 * disables the start button and refreshes the boxes. Refresh deals shuffled pack ids to the boxes
 * and resets them to idle. Closing reverses the fade, and the fade's finish callback deactivates
 * the object only once it is fully transparent.
 */
using UnityEngine;
using System.Linq;
using System.Collections.Generic;

public class FormGift : FormBase
{
	public AudioClip acGiftOpen;
	public AudioClip acGiftOpenFinish;
	public TweenAlpha twnAlpha_flare;
	public GiftBoxAnimEvent[] giftBoxes;
	public TweenAlpha twnAlpha_form;
	public CanvasGroup cgForm;

	public void OnFinishClosing()
	{
		// The fade tween finishes in both directions, so the object is deactivated only after
		// fading out, not after fading in.
		if (cgForm.alpha <= 0)
			gameObject.SetActive(false);
	}

	public void Refresh()
	{
		// Ids repeat, so after the shuffle lower ids land on more boxes: three hold 0 and two hold
		// 1. Box i takes packs[i], so the first eight boxes each get one.
		List<int> packs = new List<int>(){0,0,0,1,1,2,3,4};
		packs.Shuffle();

		// Looks up the boxes on first use, including inactive children.
		if (giftBoxes == null || giftBoxes.Length == 0)
			giftBoxes = GetComponentsInChildren<GiftBoxAnimEvent>(true);
		for (int i = 0; i < giftBoxes.Length; i++)
		{
			giftBoxes[i].packId = packs[i];
			giftBoxes[i].Idle();
			// The clickable button sits on each box's parent and is re-enabled for the new round.
			giftBoxes[i].transform.parent.GetComponent<UnityEngine.UI.Button>().interactable = true;
		}

		twnAlpha_flare.gameObject.SetActive(false);
	}

	public override void Open()
	{
		base.Open();
		// Alpha is reset before the tween plays, so the fade always starts from invisible.
		cgForm.alpha = 0;
		twnAlpha_form.PlayForward();
		cgForm.interactable = true;
		Refresh();

		GUIManager.instance.ShowChars(false);
		GUIManager.instance.DisableStartButton();
	}

	public override void Close()
	{
		base.Close();
		twnAlpha_form.PlayReverse();
		cgForm.interactable = false;
	}
}
