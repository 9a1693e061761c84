/*
 * Confirmation popup for buying a gold pack. On Yes, the base answers and closes, then an in-app
 * purchase starts for the item's sku. If it succeeds, the player gets the pack's gold, ads are
 * disabled, an achievement is unlocked and the new gold total is reported. If it fails, the
 * failure is reported and an error popup is shown. Closing zooms the GUI back to the gold form.
 */
using UnityEngine;
using UnityEngine.UI;
using LitJson;
using Rooster;


public class PopUpGold : PopUpBase {

	public ListItemGold item;

	public override void Close ()
	{
		base.Close ();
		GUIManager.instance.ZoomTo (GUIManager.instance.formGold.zoomRect, .2f);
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
				Debug.Log("GOLD  " + ConfigManager.DATA_GAMESAVE ["gold"]);
				Singleton<GoogleAnalyticManager>.Instance.ReportEvent (EventCategory.InAppSuccess, "sku: " + sku + "; gold: " + ConfigManager.DATA_GAMESAVE["gold"].ToInt ());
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
		// Any successful pack purchase clears isAdsEnabled.
		ConfigManager.AddCurrency (CurrencyType.gold, item.itemData["gold"].ToInt (), true);
		AudioManager.instance.OnGoldBought ();
		ConfigManager.isAdsEnabled = false;
		SingletonGame<GPSManager>.Instance.UnLockAchievement (Achievement.achievementNobodyLikesAds);
		GUIManager.instance.popUpMisc.ShowPopUp ("GOLD RECEIVED", "You have successfully purchased\n<color=yellow><size=90>" + item.itemData["gold"].ToFloat () + "</size> GOLD</color> + <color=#00DDFF>Remove Ads</color>", null, true, 0.7f);
	}
}
