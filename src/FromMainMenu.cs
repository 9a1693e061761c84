using LitJson;
using UnityEngine;
using EvneLin;

/// <summary>
/// The main menu, the home form the other forms go back to. container holds the menu's background and content; it is
/// hidden while a full-screen form or pop-up covers it. The attention marks on its buttons tell of something waiting:
/// a daily reward not yet claimed today, a hero ready to rank up or newly unlocked, a cube to open.
/// </summary>
public class FromMainMenu : FormBase2
{
	static FromMainMenu _instance;
	public static FromMainMenu instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = Utils.FindSceneObjectsOfTypeAll<FromMainMenu>()[0];
			}
			return _instance;
		}
	}

	public GameObject container;

	public GameObject attentionDailyReward;
	public GameObject attentionHero;
	public GameObject attentionCube;

	void OnEnable()
	{
		if (!BufferManager.loaded)
		{
			return;
		}
		CheckAttention();
	}

	public void CheckAttention()
	{
		JsonData save = ConfigManager.DATA_GAMESAVE;

		JsonData dailyReward = save["dailyReward"];
		attentionDailyReward.SetActive(dailyReward["day"].ToInt() != (int)(FirebaseMP.GetServerTime().Ticks / System.TimeSpan.TicksPerDay) && dailyReward["dayAmount"].ToInt() < 28);

		bool heroWaiting = false;
		JsonData newHero = save["newHeroUnlock"];
		if (newHero != null && (newHero.IsArray ? newHero.Count > 0 : newHero.IsString && newHero.ToString() != string.Empty))
		{
			heroWaiting = true;
		}
		for (int i = 0; i < save["bosses"].Count && !heroWaiting; i++)
		{
			string heroId = save["bosses"].GetKeyByIndex(i);
			if (save["bosses"][i]["unlocked"].ToBool() && (int)ConfigManager.GetHeroLevelByExp(heroId) > ConfigManager.GetHeroLevel(heroId))
			{
				heroWaiting = true;
			}
		}
		attentionHero.SetActive(heroWaiting);

		bool cubeWaiting = false;
		for (int i = 0; i < save["gacha"].Count; i++)
		{
			if (save["gacha"][i].ToInt() > 0)
			{
				cubeWaiting = true;
			}
		}
		attentionCube.SetActive(cubeWaiting);
	}
}
