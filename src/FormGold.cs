/*
 * Runs a gold shop panel. Opening widens the panel from its current width to maxWidth, fades in
 * the background and close button, and builds a list of gold packs from the IAP config for
 * listGold to render. Closing tweens back to minWidth, reverses the fades and reopens lastForm
 * once if one was set. The width tween's completion callback deactivates the object only when the
 * form is no longer open.
 */
using UnityEngine;

public class FormGold : FormBase
{
	public ListBase listGold;
	public FormBase lastForm;

	public TweenAlpha twnAlpha_bg;
	public TweenWidthU twnWidthU;
	public TweenAlpha twnAlpha_close;
	public float minWidth = 491;
	public float maxWidth = 1330;

	public override void Open()
	{
		GUIManager.instance.txtGold = GUIManager.instance.txtGolds[1];

		gameObject.SetActive(true);
		GUIManager.instance.ZoomTo(zoomRect, 0.2f);
		// Starting from the current width rather than minWidth means reopening during a close
		// animation continues smoothly instead of jumping.
		twnWidthU.from = twnWidthU.GetComponent<RectTransform>().sizeDelta.x;
		twnWidthU.to = maxWidth;

		twnWidthU.ResetToBeginning();
		twnWidthU.PlayForward();

		GUIManager.instance.ShowBtnGold(false);
		twnAlpha_close.PlayForward();
		twnAlpha_bg.PlayForward();

		// Each entry copies only gold, currency, bonus and sku, all as strings. An empty "gold"
		// config renders an empty list.
		LitJson.JsonData goldList = new LitJson.JsonData();
		for (int i = 0; i < ConfigManager.CONFIG_IAP["gold"].Count; i++)
		{
			LitJson.JsonData data = new LitJson.JsonData();

			data["gold"] = ConfigManager.CONFIG_IAP["gold"][i]["gold"].ToString();
			data["currency"] = ConfigManager.CONFIG_IAP["gold"][i]["currency"].ToString();
			data["bonus"] = ConfigManager.CONFIG_IAP["gold"][i]["bonus"].ToString();
			data["sku"] = ConfigManager.CONFIG_IAP["gold"][i]["sku"].ToString();

			goldList.Add(data);
		}

		listGold.RenderList(goldList, false);

		// base.Open runs last, after the list has been rendered.
		base.Open();
	}

	public override void Close()
	{
		twnWidthU.from = twnWidthU.GetComponent<RectTransform>().sizeDelta.x;
		twnWidthU.to = minWidth;

		twnWidthU.ResetToBeginning();
		twnWidthU.PlayForward();

		GUIManager.instance.ShowBtnGold(true);

		twnAlpha_close.PlayReverse();
		twnAlpha_bg.PlayReverse();
		
		base.Close();

		// lastForm is cleared after being reopened, so a later close does not reopen it a second
		// time.
		if (lastForm != null)
		{
			lastForm.Open();
			lastForm = null;
		}
	}

	public void OnTwnCloseComplete()
	{
		// The tween also completes after opening, so isOpened decides whether to hide the panel.
		if (!isOpened)
			gameObject.SetActive(false);
	}
}
