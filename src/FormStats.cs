/*
 * Builds the current character's upgrade list and animates the stats panel open and closed.
 * GetItemDataAt packs each upgrade's level, total bonus, next-step increment, price and success
 * chance into a JSON row, and Refresh renders all rows. Open widens the panel to maxWidth, fades
 * in its tweens, hides the gold button and refreshes. Close reverses this down to minWidth.
 */
using UnityEngine;
using EvneLin;

public class FormStats : FormBase {


	

	public RectTransform rtBG;
	public ListBase list;


	public TweenWidthU twnWidthU;
	public GameObject btnOpenForm;


	public float minWidth = 491f;
	public float maxWidth = 1330f;
	public TweenAlpha twnAlpha_glow;
	public TweenAlpha twnAlpha_close;
	public TweenAlpha twnAlpha_btnMain;



	protected override void Start () {
		base.Start();
		Refresh();
	}


	public LitJson.JsonData GetItemDataAt (int i) {
		LitJson.JsonData d = new LitJson.JsonData();
		// The saved level and the config key are both looked up by position i, so save order must
		// match CONFIG_Upgrades order.
		int level = (ConfigManager.DATA_GAMESAVE["bosses"][ConfigManager.charId]["upgrades"][i]).ToInt();
		d["level"] = level;

		/* Get Key by Index (i) */
		string s = ConfigManager.CONFIG_Upgrades.GetKeyByIndex(i);
		d["id"] = s;
		
		d["label"] = s.ToUpper();

		float currentAmt = ConfigManager.GetCurrentUpgradeAmount(s, ConfigManager.charId);

		d["total"] = "+" + currentAmt + "%";

		d["name"] = ConfigManager.CONFIG_Upgrades[i]["name"].ToString();
		// Rank is the tens digit of the level, e.g. level 23 gives rank 2.
		d["rank"] = level/10;

		// cal details
		if(level < ConfigManager.CONFIG_Upgrades[i]["incr"].Count * 5){
			d["desc"] = "Upgrade: " + ConfigManager.CONFIG_Upgrades[i]["desc"].ToString() + "?";
			// Uses the increment for the level's last digit, divided by 5, e.g. level 12 adds
			// incr[2]/5.
			d["incr"] = "+" + (currentAmt + ((ConfigManager.CONFIG_Upgrades[i]["incr"][level%10]).ToFloat()) / 5f) + "%";
			d["gold"] = Utils.GetUpgradeGold(level + 1, ConfigManager.upgradePriceBase, ConfigManager.upgradePriceRate);
			d["chance"] = ConfigManager.upgradeSuccessChance[level/10];
		}else{
				d["desc"] = ConfigManager.CONFIG_Upgrades[i]["desc"].ToString() + ".";
				d["incr"] = "+" + currentAmt + "%";
				d["gold"] = 0;
		}

		return d;
	}

	public void Refresh () {
		// each items
		LitJson.JsonData listData = new LitJson.JsonData();
		for(int i = 0; i < ConfigManager.CONFIG_Upgrades.Count; i++){
			listData.Add(GetItemDataAt(i));
		}
		list.RenderList(listData, false);
	}

	public override void Open () {
		GUIManager.instance.txtGold = GUIManager.instance.txtGolds[1];

		btnOpenForm.SetActive(false);


		// zoom
		GUIManager.instance.ZoomTo(zoomRect, .2f);


		// width
		twnWidthU.from = twnWidthU.GetComponent<RectTransform>().sizeDelta.x; // current x
		twnWidthU.to = maxWidth;
		twnWidthU.ResetToBeginning();
		twnWidthU.PlayForward();


		// tween opac
		twnAlpha_glow.PlayForward();
		twnAlpha_close.PlayForward();
		twnAlpha_btnMain.PlayForward();


		GUIManager.instance.ShowBtnGold(false);

		// refresh list
		Refresh();

		base.Open();
	}

	public override void Close () {
		btnOpenForm.SetActive(true);

		// width
		twnWidthU.from = twnWidthU.GetComponent<RectTransform>().sizeDelta.x; // current x
		twnWidthU.to = minWidth;
		twnWidthU.ResetToBeginning();
		twnWidthU.PlayForward();

		// tween opac
		twnAlpha_glow.PlayReverse();
		GUIManager.instance.ShowBtnGold(true);
		twnAlpha_close.PlayReverse();
		twnAlpha_btnMain.PlayReverse();

		base.Close();
	}


	public void OnBuyGoldClicked () {
		// Set before opening the gold form so it knows which form to return to.
		GUIManager.instance.formGold.lastForm = this;
		Close();
		GUIManager.instance.formGold.Open();
	}

}
