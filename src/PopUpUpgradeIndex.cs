using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The power-up screen's panel for upgrading one stat of the hero (FormUpdate.idHeroActive) a level for gold: it shows
/// the stat's rank and level, its value and what the next level adds, and the gold it costs
/// (ConfigManager.GetUpgradeGold of the level). Upgrading spends the gold, raises the saved upgrade level, advances the
/// upgrade quests and achievements and refreshes the screen.
/// </summary>
public class PopUpUpgradeIndex : MonoBehaviour
{
	// HeroStatUpgrades holds every upgrade level between 0 and 50.
	const int MAX_UPGRADE_LEVEL = 50;
	static readonly string[] RANK_NAMES = { "D", "C", "B", "A", "S", "SS" };

	public Text textName;
	public Text textRank;
	public Text textValue;
	public Text textAdd;
	public Text textCost;
	public Button buttonUpgrade;

	IndexUpdate indexUpdate;

	public void OpenPopUp(IndexUpdate index)
	{
		indexUpdate = index;
		gameObject.SetActive(true);
		Refresh();
	}

	public void ClosePopUp()
	{
		gameObject.SetActive(false);
		TopBar.instance.lockObj.SetActive(false);
	}

	public void Upgrade()
	{
		string heroId = FormUpdate.idHeroActive;
		string stat = indexUpdate.nameKey;
		int level = GetLevel(heroId, stat);
		if (level >= MAX_UPGRADE_LEVEL)
		{
			return;
		}
		int cost = ConfigManager.GetUpgradeGold(level);
		if (ConfigManager.DATA_GAMESAVE["gold"].ToInt() < cost)
		{
			PopUpWarning.instance.Show("Not enough gold", "You don't have enough gold for this action!", 0f);
			return;
		}

		ConfigManager.AddCurrency(CurrencyType.gold, -cost, false, ItemSource.StatUpgrade);
		ConfigManager.DATA_GAMESAVE["bosses"][heroId]["upgrades"][stat] = level + 1;
		ConfigManager.UpdateDailyQuests_UpgradeStat(stat);
		ConfigManager.UpdateAchievement(Achievement.achievementUpgradeHeroEntry);
		ConfigManager.UpdateAchievement(Achievement.achievementUpgradeHeroAdvanced);
		ConfigManager.UpdateAchievement(Achievement.achievementUpgradeHeroExpert);
		Debug.Log("Upgraded " + heroId + " " + stat + " to " + (level + 1) + " for " + cost + " gold");

		FormUpdate form = FormUpdate.instance;
		form.LoadDataUpgrade();
		for (int i = 0; i < form.indexUpdate.Length; i++)
		{
			form.indexUpdate[i].Enable();
		}
		form.LoadHeroDetail();
		form.LoadTableSkill();
		ConfigManager.SaveGame();
		form.textPower.text = "Hero Power: " + HeroStats.GetPlayerHeroStats(heroId, GameType.Versus, null).powerRating;
		GUIManager2.instance.RefreshListHero();
		Refresh();
	}

	void Refresh()
	{
		string heroId = FormUpdate.idHeroActive;
		string stat = indexUpdate.nameKey;
		int level = GetLevel(heroId, stat);

		textName.text = stat;
		textRank.text = RANK_NAMES[Mathf.Clamp(level / 10, 0, RANK_NAMES.Length - 1)] + " " + level % 10;
		textValue.text = indexUpdate.textValue.text;
		if (level >= MAX_UPGRADE_LEVEL)
		{
			textAdd.text = string.Empty;
			textCost.text = "MAX";
			buttonUpgrade.interactable = false;
			return;
		}
		float add = ConfigManager.GetUpgradeAmount(stat, level + 1) - ConfigManager.GetUpgradeAmount(stat, level);
		switch (stat)
		{
		case "Armor":
		case "Resist":
			textAdd.text = "+" + Mathf.RoundToInt(add * 1000f) / 10f + "%";
			break;
		case "Melee":
		case "Spell":
			textAdd.text = "+" + Mathf.RoundToInt(add * 100f);
			break;
		default:
			textAdd.text = "+" + Mathf.RoundToInt(add);
			break;
		}
		int cost = ConfigManager.GetUpgradeGold(level);
		textCost.text = cost.ToString();
		buttonUpgrade.interactable = true;
	}

	static int GetLevel(string heroId, string stat)
	{
		return ConfigManager.DATA_GAMESAVE["bosses"][heroId]["upgrades"][stat].ToInt();
	}
}
