using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The power-up screen's rank-up panel. The hero (FormUpdate.idHeroActive) ranks up a star once its exp has reached the
/// next of the expLevels, up to five stars: opening the panel raises the saved level, advances the level-up achievements
/// and shows the stars and power before and after. Closing it refreshes the screen.
/// </summary>
public class PopUpRankUp : MonoBehaviour
{
	// FormUpdate shows five stars at most.
	const int MAX_HERO_LEVEL = 5;

	public Text textName;
	public Image starOld;
	public Image starNew;
	public Text textPowerOld;
	public Text textPowerNew;

	public void OpenPopUp()
	{
		string heroId = FormUpdate.idHeroActive;
		int level = ConfigManager.GetHeroLevel(heroId);
		if (level >= MAX_HERO_LEVEL || (int)ConfigManager.GetHeroLevelByExp(heroId) <= level)
		{
			TopBar.instance.lockObj.SetActive(false);
			return;
		}

		int powerOld = HeroStats.GetPlayerHeroStats(heroId, GameType.Versus, null).powerRating;
		ConfigManager.DATA_GAMESAVE["bosses"][heroId]["level"] = level + 1;
		ConfigManager.UpdateAchievement(Achievement.achievementLevelUp);
		ConfigManager.UpdateAchievement(Achievement.achievementLevelUpExpert);
		ConfigManager.SaveGame();
		int powerNew = HeroStats.GetPlayerHeroStats(heroId, GameType.Versus, null).powerRating;
		Debug.Log("Ranked up " + heroId + " to " + (level + 1) + " stars");

		textName.text = ConfigManager.CONFIG_CHARACTERS[heroId]["name"].ToString();
		starOld.rectTransform.sizeDelta = new Vector2(40 * level, 48f);
		starNew.rectTransform.sizeDelta = new Vector2(40 * (level + 1), 48f);
		textPowerOld.text = powerOld.ToString();
		textPowerNew.text = powerNew.ToString();
		gameObject.SetActive(true);
		GUIManager2.instance.RefreshListHero();
	}

	public void ClosePopUp()
	{
		gameObject.SetActive(false);
		TopBar.instance.lockObj.SetActive(false);
		FormUpdate.instance.OnEnable();
	}
}
