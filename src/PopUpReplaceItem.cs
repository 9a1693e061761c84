/*
 * Shows a confirmation popup for replacing an equipped emblem, using emblemId (the new emblem),
 * emblemIdOld and indexOld, which must be set before Open. Open builds a tooltip from the new
 * emblem's saved level and stats. Accept puts the new emblem into equip slot indexOld, zeroes the
 * old emblem's entry and removes it from every boss. Cancel zeroes the new emblem's entry instead.
 * Both then close the popup, which clears the ids and refreshes the team popup and the galaxy hero
 * slots.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using LitJson;
public class PopUpReplaceItem : PopUpBase {

	public Text txtTooltip;
	public Text txtTooltipOld;

	public Image imgIcon;
	public Image imgIconOld;

	public string emblemId;
	public string emblemIdOld;

	public int indexOld;

	public void OnClickCancel()
	{
		// Writes 0 to the new emblem's entry, which Open reads as its level.
		ConfigManager.DATA_GAMESAVE["equipped"]["emblems"][emblemId] = 0;
		ConfigManager.SaveGame();
		Close();
		GUIManager.instance.formGalaxy.popUpTeam.OnClickCancelReplace();
	}

	public void OnClickAccept()
	{
		ConfigManager.DATA_GAMESAVE["equipped"]["equipSlots"][indexOld] = emblemId;
		ConfigManager.DATA_GAMESAVE["equipped"]["emblems"][emblemIdOld] = 0;

		// Removes the replaced emblem from any boss that still holds it.
		for(int i=0; i<ConfigManager.DATA_GAMESAVE["bosses"].Count; i++)
		{
			if(ConfigManager.DATA_GAMESAVE["bosses"][i]["emblem"].ToString() == emblemIdOld)
			{
				ConfigManager.DATA_GAMESAVE["bosses"][i]["emblem"] = string.Empty;
			}
		}

		ConfigManager.SaveGame();
		Close();
		GUIManager.instance.formGalaxy.popUpTeam.OnClickAcceptReplace();
	}

	public override void Open ()
	{
		base.Open ();

		imgIcon.sprite = Resources.Load<Sprite>("Prefabs/GUI/Equip/Emblem/"+emblemId);


		JsonData emblem = ConfigManager.CONFIG_Equips["emblem"][emblemId];

		int lvl = ConfigManager.DATA_GAMESAVE["equipped"]["emblems"][emblemId].ToInt();

		Dictionary<string,int> stats = ConfigManager.GetEmblemStats(emblemId);
		
		string statsText = string.Empty;
		foreach(KeyValuePair<string,int> kvp in stats)
		{
			// Each level above 1 adds 1 to a stat, or 2 to Health. So Health 5 at level 3 shows
			// +9%. Crit Rate gets an extra tab for alignment.
			statsText+=(statsText.Length==0?string.Empty:"\n")+kvp.Key.ToUpper()+(kvp.Key=="Crit Rate"?"\t":string.Empty)+"\t<color=#00DDFF>+"+(kvp.Value+(lvl-1)*(kvp.Key=="Health"?2: 1))+"%</color>";
		}


		// "D2" pads the level to two digits, so 3 shows as 03.
		txtTooltip.text = "<color=#00ffff>"+emblem["name"].ToString().ToUpper()+"</color>\n"+
			"<size=35><color=yellow>LEVEL "+lvl.ToString("D2")+"</color>\n"+
			statsText+
			"</size>";


		GUIManager.instance.formGalaxy.popUpTeam.OnClickTeamEquip(0);

	}

    public override void Close()
    {
		base.Close();
		// Clears both ids and hides every item selection background in the team popup.
		emblemId = null;
		emblemIdOld = null;
		for(int j=0; j<GUIManager.instance.formGalaxy.popUpTeam.itemSelectBGs.Length;j++)
		{
			GUIManager.instance.formGalaxy.popUpTeam.itemSelectBGs[j].SetActive(false);
		}
		GUIManager.instance.formGalaxy.popUpTeam.Refresh();
		GUIManager.instance.formGalaxy.RefreshHeroSlots();
    }

	public override bool ProcessKey (KeyCode key)
	{
		// Escape is reported as handled without calling the base class, so the base Escape
		// handling never runs for this popup.
		if(key == KeyCode.Escape)
		{
			return true;
		}

		return base.ProcessKey (key);

		
	}
}
