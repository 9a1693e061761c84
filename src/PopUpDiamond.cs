/*
 * Confirmation popup for buying a diamond pack. On Yes, the base answers and closes first, then an
 * in-app purchase starts for the item's sku. If it succeeds, the player gets the pack's diamonds,
 * ads are turned off and an achievement is unlocked. If it fails, the failure is reported and an
 * error popup is shown. Closing also zooms the GUI back to the diamond form.
 */
using UnityEngine;
using UnityEngine.UI;
using LitJson;
using Rooster;

public class PopUpDiamond : PopUpBase {

	public ListItemGold item;

	public override void Close ()
	{
		base.Close ();
		GUIManager.instance.ZoomTo (GUIManager.instance.formDiamond.zoomRect, .2f);
	}

	public override void Open ()
	{
		base.Open ();
	}

	public override void OnClickYes ()
	{
		base.OnClickYes ();
		string sku = item.itemData["sku"].ToString();
		InAppManager.Instance.PurchaseProduct (sku, (PurchaseCallBack shop) => {
			if(shop.success)
			{	
				OnIapDone();
				Singleton<GoogleAnalyticManager>.Instance.ReportEvent (EventCategory.InAppSuccess, "sku: " + sku + "; diamond: " + ConfigManager.DATA_GAMESAVE ["diamond"].ToInt ());
			}
			else
			{
				Singleton<GoogleAnalyticManager>.Instance.ReportEvent (EventCategory.InAppFail, sku);
				GUIManager.instance.popUpMisc.ShowPopUp ("UNSUCCESSFUL", "Something went wrong, purchase did not succeed.", null, false, 0.7f);
			}
		});
	}

	public void OnIapDone()
	{
		// The diamond amount comes from the item's gold field, as in the gold popup.
		ConfigManager.AddCurrency (CurrencyType.diamond, item.itemData["gold"].ToInt (), true);
		AudioManager.instance.OnGoldBought ();
		ConfigManager.isAdsEnabled = false;
		SingletonGame<GPSManager>.Instance.UnLockAchievement (Achievement.achievementNobodyLikesAds);
		GUIManager.instance.popUpMisc.ShowPopUp ("DIAMOND RECEIVED", "You have successfully purchased\n<color=yellow><size=90>" + item.itemData["gold"].ToFloat () + "</size> DIAMONDS</color> + <color=#00DDFF>Remove Ads</color>", null, true, 0.7f);
	}
}
