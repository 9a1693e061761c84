/*
 * Performs one scan. Open updates the scan counters and the next allowed scan time, then rolls a
 * rarity tier, with a forced epic case. It also picks an enemy hero, one reward item and a random
 * planet, saves them all under TX_ keys and refreshes FormChapter. The popup then waits for an
 * answer: a yes calls Land, which reads the saved TX_location back and opens the landing question
 * for that planet. Close and OnFinishFadeOut hide the scan effects.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using UnityEngine.UI;
using LitJson;

public class PopUpScan: PopUpBase2 {
    private UITweener[] twnFlashes;
    public GameObject twnFlash;
    public Text txtTimeRemaining;
    public TweenAlpha twnApha_scanFadeOut;
    public bool isDebugScan;

	public AudioSource asOpen;
	public AudioClip acNormal;
	public AudioClip acEpic;
	public ParticleSystem psEpic;

	public GameObject objLock;
	public Image imgPlanet;

    public Text txtEnergy;
    public Text txtRarity;
    public Text txtTitle;

    public ParticleSystem psOpen;
    public Color[] rarityColors;

	public override void Open( Callback_onClose onClose = null, params object[] onClose_params)
	{
		// The tweens under twnFlash are collected once and reused on later opens.
		if (twnFlashes == null || twnFlashes.Length == 0)
		{
			twnFlashes = twnFlash.GetComponentsInChildren<UITweener>(true);
		}
		
		EvneLin.Utils.PlayTweens(twnFlashes, true, true, true);

        var serverTime = FirebaseMP.GetServerTime();

		base.Open( onClose, onClose_params);

		if (psOpen != null)
		{
			psOpen.Play();
		}

        ConfigManager.DATA_GAMESAVE.AddOrSetInt("TX_totalScans", 1);
		ConfigManager.DATA_GAMESAVE.AddOrSetInt("TX_scansToday", 1);
		var scansToday = ConfigManager.DATA_GAMESAVE["TX_scansToday"].ToInt();
		// Below the daily limit, the next scan comes after TX_scanCooldown minutes. Otherwise it
		// waits until the start of the next server day. For example, with scansPerDay 3 the third
		// scan gives scansToday 3, which is not below 3, so the next-day date applies.
		ConfigManager.DATA_GAMESAVE["TX_nextScan"] = scansToday < ConfigManager.scansPerDay ? serverTime.AddMinutes(ConfigManager.CONFIG_Game["TX_scanCooldown"].ToFloat()).Ticks : serverTime.AddDays(1).Date.Ticks;

		int indexToUnlock = 0;

		var JData_scanItems = ConfigManager.CONFIG_Game["TX_scanItems"];

		int epicsToday = ConfigManager.DATA_GAMESAVE["TX_epicsToday"].ToInt();
		var totalScans = ConfigManager.DATA_GAMESAVE["TX_totalScans"].ToInt();

		// The scan is epic when the random value is at or below scanEpicChance. It is also forced
		// epic when no epic has come today and totalScans equals scansPerDay.
		if (ConfigManager.scanEpicChance >= UnityEngine.Random.value || (epicsToday <= 0 && totalScans == ConfigManager.scansPerDay))
		{
			ConfigManager.DATA_GAMESAVE.AddOrSetInt("TX_epicsToday", 1);
			indexToUnlock = JData_scanItems.GetIndexByKey("epic");
			psEpic.Play();
			asOpen.clip = acEpic;

            ConfigManager.DATA_GAMESAVE["TX_scannedEnemy"] = "GokuMasterDark";
		}
		else
		{
			// The last entry of TX_scanItems is left out of the weighted roll.
			var chances = new float[JData_scanItems.Count - 1];
			for (int i = 0; i < chances.Length; i++)
			{
				chances[i] = JData_scanItems[i]["weight"].ToFloat();
			}
			indexToUnlock = EvneLin.Utils.RollChance(chances);

			if (psEpic.isPlaying)
			{
				psEpic.Stop();
				psEpic.Clear();
			}
			asOpen.clip = acNormal;

            // A non-epic enemy is drawn from the base heroes with both master ids removed.
            var enemies = new List<string>(ConfigManager.baseHeroIds);
            enemies.Remove("GokuMaster");
            enemies.Remove("GokuMasterDark");

            ConfigManager.DATA_GAMESAVE["TX_scannedEnemy"] = enemies[UnityEngine.Random.Range(0, enemies.Count)];
		}

		asOpen.Play();

        this.txtRarity.text = JData_scanItems.GetKeyByIndex(indexToUnlock).ToUpper();
        // rarityColors is indexed by tier position, so it needs one colour per TX_scanItems entry.
        this.txtRarity.color = rarityColors[indexToUnlock];

		JData_scanItems = JData_scanItems[indexToUnlock];

		var indexItem = JData_scanItems["content"].GetRandomIndex();
        
        // A fresh object holds exactly one item id, mapped to its amount.
        ConfigManager.DATA_GAMESAVE["TX_scannedItem"] = new JsonData();
        ConfigManager.DATA_GAMESAVE["TX_scannedRarity"] = indexToUnlock;

        var itemID = JData_scanItems["content"].GetKeyByIndex(indexItem);
        ConfigManager.DATA_GAMESAVE["TX_scannedItem"][itemID] = JData_scanItems["content"][indexItem].ToInt();

		txtEnergy.text = "ENERGY " + EvneLin.Utils.Random2_JsonIntArray(JData_scanItems["energy"]);

		var sttFurthestChapter = ConfigManager.GetFurthestSystem();
		var sttFurthestPlanet = ConfigManager.GetFurthestPlanet(sttFurthestChapter);
		var sttRandChapter = UnityEngine.Random.Range(0, sttFurthestChapter + 1);
		// The upper bound of Range is exclusive, and the clamp then keeps index 0 out. For
		// example, with 5 planets and furthest planet 0 the roll is 0..4, and a roll of 0 becomes
		// 1.
		var sttRandPlanet = Mathf.Clamp(UnityEngine.Random.Range(sttFurthestPlanet, ConfigManager.CONFIG_GALAXY[sttRandChapter]["planets"].Count), 1, ConfigManager.CONFIG_GALAXY[sttRandChapter]["planets"].Count - 1);
        // The location is stored as chapter_planet, the form that Land splits on the underscore
        // and that the icon path uses.
        var planetLocationString = sttRandChapter + "_" + sttRandPlanet;
		ConfigManager.DATA_GAMESAVE["TX_location"] = planetLocationString;
        Debug.Log("XX1 set TX_location " + planetLocationString);

		var namePlanet = ConfigManager.CONFIG_GALAXY[sttRandChapter]["planets"].GetKeyByIndex(sttRandPlanet).ToUpper();

        txtTitle.text = "ANOMALY DETECTED - <color=white>" + namePlanet.ToUpper() + "</color>";
		
		imgPlanet.sprite = Resources.Load<Sprite>("Prefabs/GUI/Galaxy/PlanetIcons/" + planetLocationString);

		// The lock shows on the furthest chapter when the rolled planet lies before the furthest
		// planet.
		var isLocked = sttRandChapter > sttFurthestChapter || (sttRandChapter == sttFurthestChapter && sttRandPlanet < sttFurthestPlanet);
		objLock.SetActive(isLocked);

		ConfigManager.SaveGame();
		FormChapter.instance.UpdateScan();

        AnalyticManager.ReportEventParam("Scan", "Rarity", indexToUnlock.ToString(), "HeroID", ConfigManager.DATA_GAMESAVE["TX_scannedEnemy"].ToString(), "ItemID", itemID, "Location", planetLocationString);
	}

	public void OnFinishFadeOut()
	{
		FormChapter.instance.animScan.gameObject.SetActive(false);
	}

	public override void Close()
	{
		base.Close();

		if (psEpic.isPlaying)
		{
			psEpic.Stop();
			psEpic.Clear();
		}

		twnApha_scanFadeOut.PlayForward();
	}

	public void OnClickAnswer(bool yes)
	{
		if (yes)
		{
			Land();
		}

		Close();
		FormChapter.instance.animScan.gameObject.SetActive(false);
	}

    public void Land()
    {
        var jsonLoc = ConfigManager.DATA_GAMESAVE["TX_location"].ToString();
        var locParts = jsonLoc.Split('_');

        // int.Parse throws if TX_location is not two integers joined by an underscore.
        FormChapter.idChapterSelect = int.Parse(locParts[0]);
        FormPlanet.idPlanetSelect = int.Parse(locParts[1]);

        FormLanding.sttChapter = FormChapter.idChapterSelect;
        FormLanding.sttPlanet = FormPlanet.idPlanetSelect;

        PopUpQuestionLand.instance.Open();
        PopUpQuestionLand.instance.btnExplore.gameObject.SetActive(true);
        PopUpQuestionLand.instance.scanSlotLock.SetActive(true);
    }
}
