using System.Collections;
using UnityEngine;

// The versus form FormFight opens: the player's team hero against an opponent rolled from the heroes. The fight starts a
// versus run; while the player wins, GameManager brings on the run's next opponents.
public class FormVersus2 : FormBase2
{
	public CardHero myHero;
	public CardHero enemyHero;
	public GameObject btnFight;

	private float minFixedRoll = 2f;
	private float maxFixedRoll = 2.5f;
	private float rollDelay = 0.03f;

	public int currentHeroIndex;

	private string myHeroId;
	private HeroStats myStats;
	private HeroStats enemyStats;

	static FormVersus2 _instance;
	public static FormVersus2 instance
	{
		get
		{
			// The form waits inactive in the scene (no Awake yet) until it is first opened.
			if (_instance == null)
				_instance = EvneLin.Utils.FindSceneObjectsOfTypeAll<FormVersus2>()[0];
			return _instance;
		}
	}

	void OnEnable()
	{
		int teamHeroIndex = FormLanding.GetTeamHeroIndex();
		myHeroId = teamHeroIndex < 0 ? null : ConfigManager.DATA_GAMESAVE["teamHeroes"][teamHeroIndex].ToString();
		myHero.gameObject.SetActive(myHeroId != null);
		if (myHeroId != null)
			ShowHero(myHero, myHeroId, HeroStats.GetPlayerHeroStats(myHeroId, GameType.Versus));
		StartCoroutine(RollHero());
	}

	// The opponent's card runs through the heroes for a random while and stops on the one the player fights.
	IEnumerator RollHero()
	{
		myStats = null;
		enemyStats = null;
		btnFight.SetActive(false);
		enemyHero.nameHero.text = "Searching...";
		enemyHero.powerUp.text = string.Empty;

		float rollTime = Random.Range(minFixedRoll, maxFixedRoll);
		for (float t = 0f; t < rollTime; t += rollDelay)
		{
			currentHeroIndex = currentHeroIndex < ConfigManager.baseHeroIds.Length - 1 ? currentHeroIndex + 1 : 0;
			enemyHero.imageHero.sprite = ConfigManager.GetHeroSprite(ConfigManager.baseHeroIds[currentHeroIndex], HeroSprite.Full);
			yield return new WaitForSeconds(rollDelay);
		}

		string enemyHeroId = ConfigManager.baseHeroIds[currentHeroIndex];
		if (myHeroId != null)
		{
			myStats = HeroStats.GetPlayerHeroStats(myHeroId, GameType.Versus, enemyHeroId);
			ShowHero(myHero, myHeroId, myStats);
		}
		enemyStats = HeroStats.GetEnemyHeroStats(enemyHeroId, GameType.Versus, myHeroId);
		ShowHero(enemyHero, enemyHeroId, enemyStats);
		btnFight.SetActive(true);
	}

	private void ShowHero(CardHero card, string heroId, HeroStats stats)
	{
		card.idHero = heroId;
		card.nameHero.text = ConfigManager.CONFIG_CHARACTERS[heroId]["name"].ToString();
		card.imageHero.sprite = ConfigManager.GetHeroSprite(heroId, HeroSprite.Full);
		card.powerUp.text = stats.powerRating + string.Empty;
	}

	public void OnClickFight()
	{
		if (enemyStats == null)
		{
			return;
		}
		if (myStats == null)
		{
			PopUpWarning.instance.Show("NO HERO", "Put a hero in your team before fighting.");
			return;
		}
		GUIManager2.instance.StartGame(GameType.Versus, ConfigManager.bossMapIds.GetRandomELement(), false,
			new HeroStats[] { myStats }, new HeroStats[] { enemyStats });
	}
}
