/*
 * Keeps one persistent ConfigManager. Awake loads the JSON tables from Resources, then the save.
 * Nearly every other member reads or edits the shared DATA_GAMESAVE tree in place, and SaveGame
 * stores it as one string under a PlayerPrefs key suffixed with the config's save version.
 * LoadConfigs must run before LoadGame and before any getter: PrefsKey and most helpers read
 * CONFIG_Game. LoadGame fills in keys the save lacks from the GameSave config, rolls daily quests
 * when due, runs the daily and event checks, and saves.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LitJson;
using UnityEngine;

// ConfigManager's data part: the config tables from Resources/Config, the save (DATA_GAMESAVE) kept through PlayerPrefs,
// the settings and ids read from the config, and the currency, inventory, hero and galaxy helpers.
public partial class ConfigManager
{
	/// <summary>
	/// Set by the first Awake. LoadConfigs fills the icon dictionaries and hero colors only while
	/// this is set.
	/// </summary>
	public static ConfigManager instance;

	#region TABLES
	public static JsonData CONFIG_Game;
	public static JsonData CONFIG_CHARACTERS;
	public static JsonData CONFIG_Equips;
	public static JsonData CONFIG_GALAXY;
	public static JsonData CONFIG_Arena;
	public static JsonData CONFIG_ACHIEVEMENTS;
	public static JsonData CONFIG_DailyQuest;
	public static JsonData CONFIG_VideoGift;
	public static JsonData CONFIG_GachaComponent;
	public static JsonData CONFIG_DailyReward;
	public static JsonData CONFIG_AI;
	public static JsonData CONFIG_SmallSkillData;

	/// <summary>
	/// The whole player save as one JSON tree. Members change it in place, and nothing reaches
	/// PlayerPrefs until SaveGame runs.
	/// </summary>
	public static JsonData DATA_GAMESAVE;

	// Every item config by id, and the items by inventory category (the Equips tables plus the shown promo packs).
	public static JsonData mergedInventoryConfig;
	public static JsonData categorizedInventoryConfig;
	public static JsonData promoGroupConfig;
	public static bool refreshedPromo;

	/// <summary>
	/// When not null, SaveGame copies this back into the save's achievements key before writing.
	/// </summary>
	public static JsonData achievementsData;
	public static JsonData achievementsListData;
	public static JsonData dailyQuestsData;
	#endregion

	#region SETTINGS
	/// <summary>
	/// Filled in LoadConfigs with every character that has no awakenFrom key.
	/// </summary>
	public static string[] baseHeroIds;
	public static string[] bossMapIds;
	public static string[] fullMapIds;
	public static string[] heroClasses;
	public static string[] storeCategoryIds;
	public static List<string> currencyTypes;
	public static List<string> currencyTypeNames;
	public static Dictionary<string, PlanetMap> mapPool = new Dictionary<string, PlanetMap>();
	public static Dictionary<string, Sprite[]> multiSpritePool;

	// The icon of every item and currency, by id.
	public Dictionary<string, Sprite> itemIcons = new Dictionary<string, Sprite>();
	public Dictionary<string, Sprite> currencyTypeIcons = new Dictionary<string, Sprite>();
	// The color of each hero class, by class index.
	public Color[] heroColors;

	public static string compensateId;
	public static string compensateHeroId;

	public static int upgradePriceBase;
	public static float upgradePriceRate;
	public static float upgradeRepPerGold;
	public static float classOppositionBonus;
	public static float globalDamageMult;
	public static float groundY;
	public static float dashCooldown;
	public static float spellUpgradeManaRate;
	public static float screenWidthFingerPercent;
	public static int maxEmblemLevel;
	public static int maxAIPowerRating;
	public static float rewardGalaxyMinGold;
	public static float rewardGalaxyMaxGold;
	public static float goldCostMult_GalaxyReviveAP;
	public static int scansPerDay;
	public static int scanCostBase;
	public static int scanCostIncr;
	public static float scanEpicChance;

	/// <summary>
	/// These start on. RefreshSettings reloads them from PlayerPrefs, where a missing value also
	/// counts as on.
	/// </summary>
	public static bool SETTING_BGM = true;
	public static bool SETTING_SFX = true;
	public static bool SETTING_HD = true;

	public static bool isLoggedInDebug;
	public static GameType gameTypeJustPlay;
	public static string popUpSaleQueue;
	public static string curPopUpSaleQueue;

	// Heroes whose stat upgrades are under way, each with the stats being upgraded.
	public class UpgradingHero
	{
		public string heroId;
		public List<HeroStatId> stats = new List<HeroStatId>();
	}
	public static List<UpgradingHero> upgradingList = new List<UpgradingHero>();

	public class VIPBenefit
	{
		public float dailyGiftReward = 1f;
	}

	// The benefit of the highest VIP level whose purchase count the player has reached.
	public static VIPBenefit myVIPBenefit
	{
		get
		{
			// A fresh object on each read; its dailyGiftReward stays 1 when no tier is reached.
			VIPBenefit benefit = new VIPBenefit();
			int purchases = 0;
			// A save without IAP packs counts as zero purchases.
			if (DATA_GAMESAVE.ContainsKey("IAP") && DATA_GAMESAVE["IAP"].ContainsKey("packs"))
			{
				for (int i = 0; i < DATA_GAMESAVE["IAP"]["packs"].Count; i++)
				{
					purchases += DATA_GAMESAVE["IAP"]["packs"][i].ToInt();
				}
			}
			// Every tier whose threshold is met overwrites the reward, so the last such tier in
			// config order wins. With thresholds 1, 5, 10 and 6 purchases, the tier at 5 is used.
			for (int i = 0; i < CONFIG_Game["vip"].Count; i++)
			{
				if (purchases >= CONFIG_Game["vip"][i]["purchases"].ToInt())
				{
					benefit.dailyGiftReward = CONFIG_Game["vip"][i]["dailyGiftReward"].ToFloat();
				}
			}
			return benefit;
		}
	}

	public static bool hasInternet
	{
		get { return Application.internetReachability != NetworkReachability.NotReachable; }
	}

	public static bool isOnGUITutorial
	{
		// True until isAllTutsDone reports every tutorial done.
		get { return !isAllTutsDone(); }
	}

	// Fight modes open once the player has reached the planet the config names for them.
	public static bool isScanUnlocked { get { return IsPlanetReached("scanUnlock"); } }
	public static bool isVersusUnlocked { get { return IsPlanetReached("versusUnlock"); } }
	public static bool isArenaUnlocked { get { return IsPlanetReached("arenaUnlock"); } }

	static bool IsPlanetReached(string unlockKey)
	{
		// The modeUnlocks entry is a pair: the save's star system key, then the planet key inside
		// it.
		JsonData at = CONFIG_Game["modeUnlocks"][unlockKey];
		return DATA_GAMESAVE["galaxy"][at[0].ToString()]["planets"][at[1].ToString()]["isUnlocked"].ToBool();
	}

	public static bool isAdsEnabled
	{
		get { return DATA_GAMESAVE["isAdsEnabled"].ToBool(); }
		set { DATA_GAMESAVE["isAdsEnabled"] = value; }
	}

	// The achievements by their id on the games service.
	public static Dictionary<string, string> achievementsKeys
	{
		// Maps each achievement's service id to its config key. The dictionary is rebuilt on every
		// read, and two entries with the same id make ToDictionary throw.
		get { return CONFIG_ACHIEVEMENTS.Keys.ToDictionary(key => CONFIG_ACHIEVEMENTS[key]["id"].ToString()); }
	}

	public static int GoldGained
	{
		get { return DATA_GAMESAVE["goldGained"].ToInt(); }
	}
	#endregion

	#region LOAD_SAVE
	const string SAVE_KEY = "GameSave";

	void Awake()
	{
		// A second copy destroys itself and returns before anything is loaded again.
		if (instance != null && instance != this)
		{
			Destroy(gameObject);
			return;
		}
		instance = this;
		DontDestroyOnLoad(gameObject);
		// Configs come first, since LoadGame's PlayerPrefs keys and defaults read CONFIG_Game.
		LoadConfigs();
		LoadGame();
	}

	public static JsonData LoadConfig(string name)
	{
		// Resources.Load returns null for a missing asset, so a missing table fails here when
		// .text is read.
		return JsonMapper.ToObject(Resources.Load<TextAsset>("Config/" + name).text);
	}

	// Loads every config table and the settings they hold.
	public static void LoadConfigs()
	{
		CONFIG_Game = LoadConfig("Game");
		CONFIG_CHARACTERS = LoadConfig("Characters");
		CONFIG_Equips = LoadConfig("Equips");
		CONFIG_GALAXY = LoadConfig("Galaxy");
		CONFIG_Arena = LoadConfig("Arena");
		CONFIG_ACHIEVEMENTS = LoadConfig("Achievements");
		CONFIG_DailyQuest = LoadConfig("DailyQuest");
		CONFIG_VideoGift = LoadConfig("VideoGift");
		CONFIG_GachaComponent = LoadConfig("GachaComponent");
		CONFIG_DailyReward = LoadConfig("DailyReward");
		CONFIG_AI = LoadConfig("AI");
		CONFIG_SmallSkillData = LoadConfig("SmallSkillData");

		baseHeroIds = CONFIG_CHARACTERS.Keys.Where(id => !CONFIG_CHARACTERS[id].ContainsKey("awakenFrom")).ToArray();
		bossMapIds = CONFIG_Game["bossMapIds"].ToArrayString();
		fullMapIds = CONFIG_Game["fullMapIds"].ToArrayString();
		heroClasses = CONFIG_Game["heroClasses"].ToArrayString();
		storeCategoryIds = CONFIG_Game["storeCategoryIds"].ToArrayString();
		// Currency ids are the CurrencyType enum names. AddCurrency uses the same names as save
		// keys.
		currencyTypes = Enum.GetNames(typeof(CurrencyType)).ToList();
		currencyTypeNames = CONFIG_Game["currencyNames"].ToArrayString().ToList();
		compensateId = CONFIG_Game["compensateId"].ToString();
		compensateHeroId = CONFIG_Game["compensateHeroId"].ToString();

		// Scalar tuning values all come from the Game table's settings object.
		JsonData s = CONFIG_Game["settings"];
		upgradePriceBase = s["upgradePriceBase"].ToInt();
		upgradePriceRate = s["upgradePriceRate"].ToFloat();
		upgradeRepPerGold = s["upgradeRepPerGold"].ToFloat();
		classOppositionBonus = s["classOppositionBonus"].ToFloat();
		globalDamageMult = s["globalDamageMult"].ToFloat();
		groundY = s["groundY"].ToFloat();
		dashCooldown = s["dashCooldown"].ToFloat();
		spellUpgradeManaRate = s["spellUpgradeManaRate"].ToFloat();
		screenWidthFingerPercent = s["screenWidthFingerPercent"].ToFloat();
		maxEmblemLevel = s["maxEmblemLevel"].ToInt();
		maxAIPowerRating = s["maxAIPowerRating"].ToInt();
		rewardGalaxyMinGold = s["rewardGalaxyMinGold"].ToFloat();
		rewardGalaxyMaxGold = s["rewardGalaxyMaxGold"].ToFloat();
		goldCostMult_GalaxyReviveAP = s["goldCostMult_GalaxyReviveAP"].ToFloat();
		scansPerDay = s["scansPerDay"].ToInt();
		scanCostBase = s["scanCostBase"].ToInt();
		scanCostIncr = s["scanCostIncr"].ToInt();
		scanEpicChance = s["scanEpicChance"].ToFloat();

		// Both tables are rebuilt from scratch on each call. The categorized one holds each Equips
		// category object as is.
		mergedInventoryConfig = new JsonData();
		categorizedInventoryConfig = new JsonData();
		for (int i = 0; i < CONFIG_Equips.Count; i++)
		{
			string category = CONFIG_Equips.GetKeyByIndex(i);
			categorizedInventoryConfig[category] = CONFIG_Equips[i];
			for (int j = 0; j < CONFIG_Equips[i].Count; j++)
			{
				// Keyed by item id across all categories; an id found in two categories keeps the
				// later one.
				mergedInventoryConfig[CONFIG_Equips[i].GetKeyByIndex(j)] = CONFIG_Equips[i][j];
			}
		}

		// A static call made before any Awake skips icons and colors. Resources.Load leaves a null
		// entry for a missing sprite.
		if (instance != null)
		{
			foreach (string id in mergedInventoryConfig.Keys)
			{
				instance.itemIcons[id] = Resources.Load<Sprite>("Prefabs/GUI2/ItemIcons/" + id);
			}
			foreach (string currency in currencyTypes)
			{
				instance.currencyTypeIcons[currency] = Resources.Load<Sprite>("Prefabs/GUI2/Currency/" + currency);
			}
			JsonData colors = CONFIG_Game["heroColors"];
			instance.heroColors = new Color[colors.Count];
			for (int i = 0; i < colors.Count; i++)
			{
				// Each entry is an [r, g, b] list. The three-value Color constructor sets alpha to
				// 1.
				instance.heroColors[i] = new Color(colors[i][0].ToFloat(), colors[i][1].ToFloat(), colors[i][2].ToFloat());
			}
		}
	}

	// Loads the save, or starts it from the GameSave config on a first run; keys the config gained since are added.
	public static void LoadGame()
	{
		// Loaded on every run: it is the whole save on a first run and the source of defaults
		// otherwise.
		JsonData fresh = LoadConfig("GameSave");
		// Only a save stored under the current version's key is read; with none, play starts from
		// the config.
		DATA_GAMESAVE = IsPlayerPrefsHasKey(SAVE_KEY) ? LoadData(SAVE_KEY) : fresh;
		AddMissingKeys(DATA_GAMESAVE, fresh);
		// A zero firstLaunch means it was never set, so it takes today's ticks.
		if (DATA_GAMESAVE["firstLaunch"].ToLong() == 0)
		{
			DATA_GAMESAVE["firstLaunch"] = FirebaseMP.Today.Ticks;
		}

		// This aliases the save node itself, so quest progress written through it is part of the
		// save.
		dailyQuestsData = DATA_GAMESAVE["dailyQuests"];
		if (DATA_GAMESAVE.ContainsKey("achievements"))
		{
			achievementsData = DATA_GAMESAVE["achievements"];
		}
		BuildAchievements();
		UserStats.myStats = UserStats.CalculateLocal();

		InitPromoGroupConfig();
		RefreshPromo();
		// Quests are rolled when there are none or when the last roll happened before today; the
		// alias is then taken again from the save.
		if (DATA_GAMESAVE["dailyQuests"].Count == 0 || new DateTime(DATA_GAMESAVE["dailyQuestRandomTime"].ToLong()) < FirebaseMP.Today)
		{
			RandomizeDailyQuests();
			dailyQuestsData = DATA_GAMESAVE["dailyQuests"];
		}
		DailyRefresh();
		CheckGameEvents();
		TryCompensate();
		// Saves once at the end, so merged keys and any daily changes are kept.
		SaveGame();
	}

	/// <summary>
	/// Copies only keys the target lacks and recurses into objects both sides have. Arrays, plain
	/// values and keys found only in the save stay untouched. Save {"gold":5} with config
	/// {"gold":0,"gacha":{"a":0}} keeps gold 5 and gains gacha.
	/// </summary>
	static void AddMissingKeys(JsonData target, JsonData source)
	{
		if (!target.IsObject || !source.IsObject)
		{
			return;
		}
		for (int i = 0; i < source.Count; i++)
		{
			string key = source.GetKeyByIndex(i);
			if (!target.ContainsKey(key))
			{
				target[key] = source[i];
			}
			else
			{
				AddMissingKeys(target[key], source[i]);
			}
		}
	}

	/// <summary>
	/// Writes without PlayerPrefs.Save, so flushing to disk is left to Unity or to a
	/// SetPlayerPrefsString call with save set.
	/// </summary>
	public static void SaveGame()
	{
		if (achievementsData != null)
		{
			DATA_GAMESAVE["achievements"] = achievementsData;
		}
		SetPlayerPrefsString(SAVE_KEY, DATA_GAMESAVE.ToJson());
	}

	// The current save's keys carry the save version; isOldVersion reads an earlier version's key.
	static string PrefsKey(string key, bool isOldVersion)
	{
		// With saveVersion 3, "GameSave" becomes "GameSave_3". A new version reads as no save, and
		// LoadGame falls back to the config.
		return isOldVersion ? key : key + "_" + CONFIG_Game["saveVersion"].ToString();
	}

	public static bool IsPlayerPrefsHasKey(string key, bool isOldVersion = false)
	{
		return PlayerPrefs.HasKey(PrefsKey(key, isOldVersion));
	}

	public static string GetPlayerPrefsString(string key, bool isOldVersion = false)
	{
		return PlayerPrefs.GetString(PrefsKey(key, isOldVersion));
	}

	// save writes the prefs to disk at once.
	public static void SetPlayerPrefsString(string key, string value, bool save = false)
	{
		// Writes always go to the current version's key.
		PlayerPrefs.SetString(PrefsKey(key, false), value);
		if (save)
		{
			PlayerPrefs.Save();
		}
	}

	public static JsonData LoadData(string key, bool isOldVersion = false)
	{
		return JsonMapper.ToObject(GetPlayerPrefsString(key, isOldVersion));
	}
	#endregion

	#region SETTINGS_AUDIO
	public static void RefreshSettings()
	{
		// Each call also writes the value back to PlayerPrefs through the setters.
		SetBGM(PlayerPrefs.GetInt("SETTING_BGM", 1) == 1);
		SetSFX(PlayerPrefs.GetInt("SETTING_SFX", 1) == 1);
		SetHD(PlayerPrefs.GetInt("SETTING_HD", 1) == 1);
	}

	public static void SetBGM(bool isOn)
	{
		SETTING_BGM = isOn;
		PlayerPrefs.SetInt("SETTING_BGM", isOn ? 1 : 0);
		// Before AudioManager exists only the flag and the pref change; the mute is applied on a
		// later call.
		if (AudioManager.instance != null && AudioManager.instance.asBGM != null)
		{
			AudioManager.instance.asBGM.mute = !isOn;
		}
	}

	public static void SetSFX(bool isOn)
	{
		SETTING_SFX = isOn;
		PlayerPrefs.SetInt("SETTING_SFX", isOn ? 1 : 0);
		if (AudioManager.instance != null)
		{
			// Inactive children are included, and every source except the BGM one is muted or
			// unmuted.
			foreach (AudioSource aSrc in AudioManager.instance.GetComponentsInChildren<AudioSource>(true))
			{
				if (aSrc != AudioManager.instance.asBGM)
				{
					aSrc.mute = !isOn;
				}
			}
		}
	}

	public static void SetHD(bool isOn)
	{
		SETTING_HD = isOn;
		PlayerPrefs.SetInt("SETTING_HD", isOn ? 1 : 0);
		// The config holds a [width, height] pair per quality and always asks for fullscreen.
		JsonData res = CONFIG_Game["resolution"][isOn ? "hd" : "sd"];
		Screen.SetResolution(res[0].ToInt(), res[1].ToInt(), true);
	}

	// A short message at the bottom of the device's screen.
	public static void ShowToast(string message)
	{
		Debug.Log("Toast: " + message);
	}

	public static void TrackAppflyerPurchase(string sku, float price, string currencyCode)
	{
		AnalyticManager.ReportEventParam("af_purchase", "sku", sku, "price", price.ToString(), "currency", currencyCode);
	}
	#endregion

	#region CURRENCY_INVENTORY
	public static void AddCurrency(CurrencyType type, int amount, bool save = true, ItemSource source = ItemSource.NONE)
	{
		string key = type.ToString();
		// Each currency sits at the save's top level under its enum name. A negative amount spends
		// it, with no floor at zero.
		DATA_GAMESAVE[key] = DATA_GAMESAVE[key].ToInt() + amount;
		// Only gold gains raise the running goldGained total and the gold achievement.
		if (type == CurrencyType.gold && amount > 0)
		{
			DATA_GAMESAVE["goldGained"] = GoldGained + amount;
			UpdateAchievement(Achievement.achievementGoldMiner);
		}
		UpdateDailyQuests_Gain(key, amount);
		Debug.Log("Currency " + key + " " + (amount >= 0 ? "+" : "") + amount + " from " + source + " = " + DATA_GAMESAVE[key].ToInt());
		if (save)
		{
			SaveGame();
		}
		// The top bar refreshes even when save is false.
		if (TopBar.instance != null)
		{
			TopBar.instance.RefreshResource();
		}
	}

	// Daily quests with a gainId advance when that currency or item is gained.
	static void UpdateDailyQuests_Gain(string gainId, int amount)
	{
		// Spending, zero amounts and a missing quest table advance nothing.
		if (amount <= 0 || dailyQuestsData == null)
		{
			return;
		}
		for (int i = 0; i < dailyQuestsData.Count; i++)
		{
			// Claimed quests are skipped. Any number of unclaimed quests with the same gainId
			// advance together.
			if (dailyQuestsData[i]["vars"].ContainsKey("gainId") && !dailyQuestsData[i]["isClaimed"].ToBool() && dailyQuestsData[i]["vars"]["gainId"].ToString() == gainId)
			{
				AdvanceDailyQuest(dailyQuestsData.GetKeyByIndex(i), amount);
			}
		}
	}

	// The inventory category an item belongs to: the one given, else the one its config stands in, else misc.
	public static JsonData inventorySaveData
	{
		get { return DATA_GAMESAVE["inventory"]; }
	}

	public static void AddItemToInventory(string itemId, int amount, string category = null, bool save = true, ItemSource source = ItemSource.NONE)
	{
		// Currency ids go to AddCurrency, which does its own quest update, logging and saving.
		if (currencyTypes.Contains(itemId))
		{
			AddCurrency((CurrencyType)Enum.Parse(typeof(CurrencyType), itemId), amount, save, source);
			return;
		}
		if (CONFIG_Equips["gacha_pack"].ContainsKey(itemId))
		{
			// Cubes are counted in the save's gacha table, where the cube screen reads them.
			DATA_GAMESAVE["gacha"][itemId] = DATA_GAMESAVE["gacha"][itemId].ToInt() + amount;
			Debug.Log("Cube " + itemId + " " + (amount >= 0 ? "+" : "") + amount + " from " + source + " = " + DATA_GAMESAVE["gacha"][itemId].ToInt());
			if (save)
			{
				SaveGame();
			}
			return;
		}
		if (category == null)
		{
			category = "misc";
			// Only categories already in the save are searched, and the last one whose config
			// lists the item wins. An item whose category is not yet in the save goes to misc.
			for (int i = 0; i < inventorySaveData.Count; i++)
			{
				string cat = inventorySaveData.GetKeyByIndex(i);
				if (categorizedInventoryConfig.ContainsKey(cat) && categorizedInventoryConfig[cat].ContainsKey(itemId))
				{
					category = cat;
				}
			}
		}
		// A missing category gets an empty object before the count is written.
		if (!inventorySaveData.ContainsKey(category))
		{
			inventorySaveData[category] = JsonMapper.ToObject("{}");
		}
		inventorySaveData[category].AddOrSetInt(itemId, amount);
		UpdateDailyQuests_Gain(itemId, amount);
		Debug.Log("Item " + itemId + " " + (amount >= 0 ? "+" : "") + amount + " from " + source + " = " + inventorySaveData[category][itemId].ToInt());
		if (save)
		{
			SaveGame();
		}
	}

	public static bool InventoryCategoryHasItems(string category)
	{
		// An item counts only with a positive amount; zero or negative entries leave the category
		// empty.
		if (!inventorySaveData.ContainsKey(category))
		{
			return false;
		}
		for (int i = 0; i < inventorySaveData[category].Count; i++)
		{
			if (inventorySaveData[category][i].ToInt() > 0)
			{
				return true;
			}
		}
		return false;
	}
	#endregion

	#region HEROES
	public static bool IsHeroUnlocked(string heroId)
	{
		// A hero with no record in bosses counts as locked.
		return DATA_GAMESAVE["bosses"].ContainsKey(heroId) && DATA_GAMESAVE["bosses"][heroId]["unlocked"].ToBool();
	}

	// Unlocks the hero; false when it was already unlocked.
	public static bool UnlockHero(string heroId)
	{
		if (IsHeroUnlocked(heroId))
		{
			return false;
		}
		// The hero's record must already exist in bosses. newHeroUnlock keeps the latest hero
		// unlocked.
		DATA_GAMESAVE["bosses"][heroId]["unlocked"] = true;
		DATA_GAMESAVE["newHeroUnlock"] = heroId;
		UpdateAchievement(Achievement.achievementCommander);
		UpdateAchievement(Achievement.achievementClassCollectAll);
		SaveGame();
		return true;
	}

	public static int GetHeroLevel(string heroId)
	{
		return DATA_GAMESAVE["bosses"][heroId]["level"].ToInt();
	}

	// The level the exp reaches on the expLevels table, with the share of the way to the next level.
	public static float GetHeroLevelByExp(float exp)
	{
		JsonData levels = CONFIG_Game["expLevels"];
		// expLevels holds ascending exp thresholds with 0-based levels. For [0, 100, 300], exp 200
		// gives 1 + 100/200 = 1.5, exp 300 or more gives 2, and exp below the first entry gives a
		// value under 0.
		for (int i = 0; i < levels.Count - 1; i++)
		{
			if (exp < levels[i + 1].ToFloat())
			{
				return i + (exp - levels[i].ToFloat()) / (levels[i + 1].ToFloat() - levels[i].ToFloat());
			}
		}
		return levels.Count - 1;
	}

	public static float GetHeroLevelByExp(string heroId)
	{
		return GetHeroLevelByExp(DATA_GAMESAVE["bosses"][heroId]["exp"].ToFloat());
	}

	// Spends amount exp fragments and their gold cost on the hero's exp; false when the gold or the fragments fall short.
	public static bool UseHeroExpFrag(string heroId, string itemId, int amount)
	{
		JsonData item = CONFIG_Equips["fragExp"][itemId];
		int cost = amount * item["useCost"].ToInt();
		// Fragments are always counted in the misc category, and amounts of zero or less are
		// refused before anything changes.
		if (amount <= 0 || DATA_GAMESAVE["gold"].ToInt() < cost || inventorySaveData["misc"][itemId].ToInt() < amount)
		{
			return false;
		}
		float exp = amount * item["addExp"].ToInt();
		// A class match replaces the normal exp with addExpClass. The match compares the
		// upper-cased item class with the heroClasses name as stored, so it only hits when that
		// name is upper case.
		if (item.ContainsKey("class") && item["class"].ToString().ToUpper() == GetHeroClassName(heroId))
		{
			exp = amount * item["addExpClass"].ToFloat();
		}
		// Stored as a double so the JSON node keeps a fractional exp value.
		DATA_GAMESAVE["bosses"][heroId]["exp"] = (double)(DATA_GAMESAVE["bosses"][heroId]["exp"].ToFloat() + exp);
		inventorySaveData["misc"][itemId] = inventorySaveData["misc"][itemId].ToInt() - amount;
		// save is false here because SaveGame runs once at the end.
		AddCurrency(CurrencyType.gold, -cost, false, ItemSource.UseExpFrag);
		UpdateDailyQuests_UseItem(itemId, amount);
		SaveGame();
		return true;
	}

	public static HeroClass GetHeroClass(string heroId)
	{
		// The class index becomes a single bit: type 2 gives HeroClass value 4.
		return (HeroClass)(1 << CONFIG_CHARACTERS[heroId]["type"].ToInt());
	}

	public static string GetHeroClassName(string heroId)
	{
		return heroClasses[CONFIG_CHARACTERS[heroId]["type"].ToInt()];
	}

	// 1 when the first class is strong against the second, -1 when weak against it, else 0.
	public static int compareClasses(HeroClass a, HeroClass b)
	{
		// classStrongAgainst maps each class name to the class it beats. If A beats B,
		// compareClasses(A, B) is 1 and compareClasses(B, A) is -1.
		JsonData strong = CONFIG_Game["classStrongAgainst"];
		if (strong[a.ToString()].ToString() == b.ToString())
		{
			return 1;
		}
		if (strong[b.ToString()].ToString() == a.ToString())
		{
			return -1;
		}
		return 0;
	}

	public static float GetBaseStat(string heroId, HeroStatId id)
	{
		JsonData stats = CONFIG_CHARACTERS[heroId]["stats"];
		// A stat the hero's config lacks counts as 0.
		return stats.ContainsKey(id.ToString()) ? stats[id.ToString()].ToFloat() : 0f;
	}

	public static float GetHeroStatBonus(string heroId, HeroStatId id)
	{
		JsonData hero = CONFIG_CHARACTERS[heroId];
		// A missing bonus is 1, so it leaves a stat unchanged when multiplied.
		return hero.ContainsKey("statBonus") && hero["statBonus"].ContainsKey(id.ToString()) ? hero["statBonus"][id.ToString()].ToFloat() : 1f;
	}

	// What level upgrades of a stat add.
	public static float GetUpgradeAmount(string statName, int level)
	{
		// Linear in level: 2.5 per level at level 4 adds 10.
		return CONFIG_Game["upgradeAmount"][statName].ToFloat() * level;
	}

	public static float GetTotalUpgradeAmount(string heroId, string statName, int level)
	{
		// statName must be a HeroStatId name; otherwise Enum.Parse throws ArgumentException.
		return GetBaseStat(heroId, (HeroStatId)Enum.Parse(typeof(HeroStatId), statName)) + GetUpgradeAmount(statName, level);
	}

	// The power rating: each stat times its weight in the config.
	public static int GetPowerRatingFromStats(string heroId, Dictionary<HeroStatId, float> stats)
	{
		float power = 0f;
		JsonData weights = CONFIG_Game["powerWeights"];
		foreach (KeyValuePair<HeroStatId, float> pair in stats)
		{
			// Stats with no weight in powerWeights add nothing.
			if (weights.ContainsKey(pair.Key.ToString()))
			{
				power += pair.Value * weights[pair.Key.ToString()].ToFloat();
			}
		}
		return Mathf.RoundToInt(power);
	}

	public static int GetPowerRating(string heroId)
	{
		// Uses the hero's stats as built for Training mode.
		return HeroStats.GetPlayerHeroStats(heroId, GameType.Training).powerRating;
	}

	public static int GetHeroFightsAgainst(string heroId)
	{
		int total = 0;
		JsonData wins = DATA_GAMESAVE["bosses"][heroId]["winsAgainst"];
		for (int i = 0; i < wins.Count; i++)
		{
			total += wins[i].ToInt();
		}
		return total;
	}

	public static List<PlayedHero> GetMostPlayedHeroes(int count)
	{
		List<PlayedHero> played = new List<PlayedHero>();
		for (int i = 0; i < DATA_GAMESAVE["bosses"].Count; i++)
		{
			int times = DATA_GAMESAVE["bosses"][i]["timesPlayed"].ToInt();
			// Heroes never played are left out. The stable sort keeps save order among equal
			// counts, and at most count heroes return.
			if (times > 0)
			{
				played.Add(new PlayedHero(DATA_GAMESAVE["bosses"].GetKeyByIndex(i), times));
			}
		}
		return played.OrderByDescending(p => p.timesPlayed).Take(count).ToList();
	}
	#endregion

	#region ACCOUNT
	public static int GetDaysFromFirstLaunch()
	{
		// Counts whole days from the date part of the first launch to today.
		return (int)(FirebaseMP.Today - new DateTime(DATA_GAMESAVE["firstLaunch"].ToLong()).Date).TotalDays;
	}

	public static int CalcAccExp()
	{
		return DATA_GAMESAVE["userStats"]["userExp"].ToInt();
	}

	// The account level the exp reaches on the accountLevels table, with the share of the way to the next.
	public static float GetAccountLevel(int exp)
	{
		JsonData levels = CONFIG_Game["accountLevels"];
		// Account levels are 1-based. For [0, 100, 300], exp 150 gives 2 + 50/200 = 2.25, and exp
		// 300 or more gives 3.
		for (int i = 0; i < levels.Count - 1; i++)
		{
			if (exp < levels[i + 1].ToInt())
			{
				return i + 1 + (float)(exp - levels[i].ToInt()) / (levels[i + 1].ToInt() - levels[i].ToInt());
			}
		}
		return levels.Count;
	}

	public static float GetMyAccountLevel()
	{
		return GetAccountLevel(CalcAccExp());
	}

	public static float GetNetWorth()
	{
		// Diamonds are valued in gold at the config's diamondGoldValue.
		return DATA_GAMESAVE["gold"].ToInt() + DATA_GAMESAVE["diamond"].ToInt() * CONFIG_Game["diamondGoldValue"].ToFloat();
	}

	public static int GetStoryLevel()
	{
		// Counts conquered planets over every system in the save.
		int conquered = 0;
		for (int s = 0; s < DATA_GAMESAVE["galaxy"].Count; s++)
		{
			for (int p = 0; p < DATA_GAMESAVE["galaxy"][s]["planets"].Count; p++)
			{
				if (DATA_GAMESAVE["galaxy"][s]["planets"][p]["isConquered"].ToBool())
				{
					conquered++;
				}
			}
		}
		return conquered;
	}

	public static int GetStoryScore()
	{
		// Uses the current defeatedEnemies lists, not the ever-defeated ones.
		return GetDefeatedEnemies(false);
	}
	#endregion

	#region GALAXY_DATA
	public static int GetDefeatedEnemies(bool everDefeated)
	{
		string key = everDefeated ? "everDefeatedEnemies" : "defeatedEnemies";
		int total = 0;
		for (int s = 0; s < DATA_GAMESAVE["galaxy"].Count; s++)
		{
			for (int p = 0; p < DATA_GAMESAVE["galaxy"][s]["planets"].Count; p++)
			{
				JsonData planet = DATA_GAMESAVE["galaxy"][s]["planets"][p];
				if (planet.ContainsKey(key))
				{
					// Adds each list's length; planets without the list add nothing.
					total += planet[key].Count;
				}
			}
		}
		return total;
	}

	// The index of the furthest system the player has unlocked.
	public static int GetFurthestSystem()
	{
		int furthest = 0;
		// Keeps the last unlocked system in save order; with none unlocked it returns 0.
		for (int s = 0; s < DATA_GAMESAVE["galaxy"].Count; s++)
		{
			if (DATA_GAMESAVE["galaxy"][s]["isUnlocked"].ToBool())
			{
				furthest = s;
			}
		}
		return furthest;
	}

	// The index of the furthest unlocked planet of a system: planets open from the last index towards 0.
	public static int GetFurthestPlanet(int systemIndex)
	{
		JsonData planets = DATA_GAMESAVE["galaxy"][systemIndex]["planets"];
		for (int p = 0; p < planets.Count; p++)
		{
			if (planets[p]["isUnlocked"].ToBool())
			{
				return p;
			}
		}
		return planets.Count - 1;
	}

	public static float GetSystemBossPowerMult(string systemId)
	{
		return CONFIG_GALAXY[systemId]["bossPowerMult"].ToFloat();
	}

	// Gold and diamonds a day from the conquered planets.
	public static float GetDailyGold()
	{
		return GetDailyIncome("dailyGold");
	}

	public static float GetDailyDiamond()
	{
		return GetDailyIncome("dailyDiamond");
	}

	static float GetDailyIncome(string key)
	{
		float total = 0f;
		// Walks the config's systems and planets and looks up the same star and planet ids in the
		// save.
		for (int s = 0; s < CONFIG_GALAXY.Count; s++)
		{
			string starId = CONFIG_GALAXY.GetKeyByIndex(s);
			for (int p = 0; p < CONFIG_GALAXY[s]["planets"].Count; p++)
			{
				string planetId = CONFIG_GALAXY[s]["planets"].GetKeyByIndex(p);
				if (DATA_GAMESAVE["galaxy"][starId]["planets"][planetId]["isConquered"].ToBool())
				{
					total += CONFIG_GALAXY[s]["planets"][p][key].ToFloat();
				}
			}
		}
		return total;
	}

	// The player leaves the planet: the path walked on it this time is cleared.
	public static void LeaveCurrentPlanet()
	{
		string starId = DATA_GAMESAVE["currentStarSystem"].ToString();
		string planetId = DATA_GAMESAVE["currentPlanet"].ToString();
		// The path is cleared only when both ids are set, but the location is always reset.
		if (!string.IsNullOrEmpty(starId) && !string.IsNullOrEmpty(planetId))
		{
			JsonData planet = DATA_GAMESAVE["galaxy"][starId]["planets"][planetId];
			planet["currentPath"] = JsonMapper.ToObject("[]");
			planet["currentDefeatedEnemies"] = JsonMapper.ToObject("[]");
		}
		DATA_GAMESAVE["playerLocation"] = "Start";
		DATA_GAMESAVE["currentPlanet"] = string.Empty;
		DATA_GAMESAVE["currentStarSystem"] = string.Empty;
		SaveGame();
	}

	public static TimeSpan GetTXScanCooldown()
	{
		// Negative once the next scan time has passed.
		return new DateTime(DATA_GAMESAVE["TX_nextScan"].ToLong()) - FirebaseMP.GetServerTime();
	}

	// Ends the scan cooldown at once.
	public static void RenewScan()
	{
		DATA_GAMESAVE["TX_nextScan"] = FirebaseMP.GetServerTime().Ticks;
		SaveGame();
	}

	// The map height closest to y.
	public static float GetClosestHeight(float y)
	{
		// A tie keeps the earlier height, since only a strictly closer one replaces it. Heights
		// [0, 2, 4] with y 1 give 0.
		JsonData heights = CONFIG_Game["heights"];
		float closest = heights[0].ToFloat();
		for (int i = 1; i < heights.Count; i++)
		{
			if (Mathf.Abs(heights[i].ToFloat() - y) < Mathf.Abs(closest - y))
			{
				closest = heights[i].ToFloat();
			}
		}
		return closest;
	}
	#endregion
}
