/*
 * Gift popup. Show grants the reward for a pack id, shows the matching icon and a coloured
 * description, then opens the popup. Ids 0 to 3 add a fixed amount of gold or rep. Id 4 picks a
 * random emblem, weighted by each emblem's configured drop chance, and saves it. Closing stores
 * today's date as the claim day and closes the gift form and the gift button.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using EvneLin;

public class PopUpGift : PopUpBase {

	public Text txtTitle;
	public Text txtDesc;
	public Image imgGold;
	public Image imgRep;
	public Image imgEmblem;
	public Image imgEmblemGlow;
	public int packId = -1;

	public void Show(int pId)
	{
		Singleton<GoogleAnalyticManager>.Instance.ReportEvent (EventCategory.GiftReceived, "packId: " + pId);
		packId = pId;
		imgGold.gameObject.SetActive (false);
		imgRep.gameObject.SetActive (false);
		imgEmblem.gameObject.SetActive (false);
		// The rich-text colour tag is opened here, filled in by the case and closed after the
		// switch. Any other id leaves nothing between the tags and grants nothing.
		txtDesc.text = "<color=";
		switch(pId)
		{
		case 0:
			imgGold.gameObject.SetActive (true);
			txtDesc.text += "yellow>500 GOLD";
			ConfigManager.AddCurrency (CurrencyType.gold, 500, true);
			break;
		case 1:
			imgRep.gameObject.SetActive (true);
			txtDesc.text += "#00ccff>50 RP";
			ConfigManager.AddCurrency (CurrencyType.rep, 50, true);
			break;
		case 2:
			imgGold.gameObject.SetActive (true);
			txtDesc.text += "yellow>1000 GOLD";
			ConfigManager.AddCurrency (CurrencyType.gold, 1000, true);
			break;
		case 3:
			imgGold.gameObject.SetActive (true);
			txtDesc.text += "yellow>2500 GOLD";
			ConfigManager.AddCurrency (CurrencyType.gold, 2500, true);
			break;
		case 4:
			imgEmblem.gameObject.SetActive (true);
			txtDesc.text += "#00ccff>EMBLEM";
			float[] _chances = new float[ConfigManager.CONFIG_Equips["emblem"].Count];
			for (int i = 0; i < ConfigManager.CONFIG_Equips["emblem"].Count; i++) {
				_chances [i] = ConfigManager.CONFIG_Equips["emblem"] [i] ["dropChance"].ToFloat ();
			}
			string _key = ConfigManager.CONFIG_Equips["emblem"].GetKeyByIndex (Utils.RollChance (_chances));
			imgEmblem.sprite = Resources.Load<Sprite> ("Prefabs/GUI/Equip/Emblem/Ingame/" + _key);
			imgEmblemGlow.sprite = imgEmblem.sprite;
			// Raises the emblem's saved count by one.
			ConfigManager.AddEmblem(_key, ConfigManager.DATA_GAMESAVE["equipped"]["emblems"][_key].ToInt() + 1);
			ConfigManager.SaveGame ();
            break;
		}
		txtDesc.text += "</color>";
		Open ();
	}

	public override void Close ()
	{
		ConfigManager.SetPlayerPrefsString ("GiftClaimed", DateTime.Today.ToString (), true);
		base.Close ();
		GUIManager.instance.formGift.Close ();
		GUIManager.instance.btnGift.MakeReady (false);
	}
}
