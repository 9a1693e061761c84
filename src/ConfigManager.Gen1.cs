using System;
using System.Collections.Generic;
using System.Linq;
using LitJson;
using UnityEngine;
using UnityEngine.SceneManagement;

// ConfigManager's part that the first UI generation (GUIManager, FormGalaxy and their forms and pop-ups) calls: the story's
// heroes and maps, energy, video reward cooldowns, debug login, emblems and upgrades, and the tables only those screens
// read (Help, IAP, Tooltip, Upgrades under Resources/Config, loaded on first use).
public partial class ConfigManager
{
	#region GEN1_STATE
	public static string charId;
	public static string storyId;
	public static string[] currentHeroIds;
	public static string[] currentMapIds;
	public static float teamStaminaMax;
	// Seconds each hero still waits before its next versus fight.
	public static Dictionary<string, float> versusCooldown;
	public static int PlayThrough;
	public static bool isQueuedV20Message;
	public static string betaPrefix;
	#endregion

	#region GEN1_TABLES
	static Dictionary<string, JsonData> gen1Tables = new Dictionary<string, JsonData>();

	static JsonData Gen1Table(string name)
	{
		if (!gen1Tables.ContainsKey(name))
		{
			gen1Tables[name] = LoadConfig(name);
		}
		return gen1Tables[name];
	}

	public static JsonData CONFIG_HELP { get { return Gen1Table("Help"); } }
	public static JsonData CONFIG_IAP { get { return Gen1Table("IAP"); } }
	public static JsonData CONFIG_TOOLTIP { get { return Gen1Table("Tooltip"); } }
	public static JsonData CONFIG_Upgrades { get { return Gen1Table("Upgrades"); } }

	// The maps that are not a boss's.
	public static string[] baseMapIds { get { return fullMapIds.Except(bossMapIds).ToArray(); } }

	// The hardest story stage level, the last AI difficulty.
	public static int maxStageLevel { get { return CONFIG_AI["DifLevel"].Count - 1; } }

	// The class indexes in the order each is strong against the next, from the first class round to it again.
	public static List<int> classOrder
	{
		get
		{
			List<int> order = new List<int>();
			for (int c = 0; !order.Contains(c); c = Array.IndexOf(heroClasses, CONFIG_Game["classStrongAgainst"][heroClasses[c]].ToString()))
			{
				order.Add(c);
			}
			return order;
		}
	}

	public static string GetClassString()
	{
		List<int> order = classOrder;
		return string.Join(" > ", order.Concat(new int[] { order[0] }).Select(c => heroClasses[c]));
	}

	// The debuff each class's heroes bring to a team, by class index.
	public static string[] debuffTypes { get { return CONFIG_Game["classDebuffs"].ToArrayString(); } }

	// The chance an upgrade succeeds, by rank (ten upgrade levels a rank).
	public static float[] upgradeSuccessChance
	{
		get
		{
			JsonData chances = CONFIG_Game["settings"]["upgradeSuccessChance"];
			return Enumerable.Range(0, chances.Count).Select(i => chances[i].ToFloat()).ToArray();
		}
	}

	// How much stronger a system boss is while not weakened.
	public static float systemBossStrengthenRate { get { return CONFIG_Game["settings"]["systemBossStrengthenRate"].ToFloat(); } }
	#endregion

	#region GEN1_SETTINGS
	// The resolution setting is applied once; isRezSet is lowered for the next ApplyRefRes to apply it again.
	public static bool isRezSet;

	public static void ApplyRefRes()
	{
		if (!isRezSet)
		{
			SetHD(SETTING_HD);
			isRezSet = true;
		}
	}

	// The debug accounts, name to password (CONFIG_Game["debugLogins"]): none ship, so no one logs in. A login is kept in
	// the save's debugLogin as the account's index.
	public static string[] debugIds { get { return CONFIG_Game["debugLogins"].Keys.ToArray(); } }
	public static int debugLoginId = -1;

	// The index of the account the id and password name, else -1.
	public static int DebugLogin(string id, string pwd)
	{
		int index = Array.IndexOf(debugIds, id);
		return index >= 0 && CONFIG_Game["debugLogins"][id].ToString() == pwd ? index : -1;
	}

	public static void RefreshLoginDebug()
	{
		JsonData login = DATA_GAMESAVE["debugLogin"];
		debugLoginId = login.IsInt ? login.ToInt() : -1;
		isLoggedInDebug = debugLoginId >= 0;
	}

	// Deletes the save, starts a new game from the GameSave config and plays the loading scene again.
	public static void ResetAll()
	{
		PlayerPrefs.DeleteKey(PrefsKey(SAVE_KEY, false));
		LoadGame();
		SceneManager.LoadScene(0);
	}

	public static void UnlockAll()
	{
		foreach (string heroId in baseHeroIds)
		{
			UnlockHero(heroId);
		}
	}
	#endregion

	#region GEN1_ENERGY
	// Fights cost energy (CONFIG_Game["energy"]: winCostEnergy, winCostEnergyGalactic), diamonds buy it at energyPerDiamond
	// each, and minsPerEnergy is the minutes one energy takes to come back; the save keeps the amount.
	public static float maxEnergy;

	public static float currentEnergy
	{
		get { return DATA_GAMESAVE["energy"].ToFloat(); }
		set { DATA_GAMESAVE["energy"] = (double)value; }
	}

	static float EnergySetting(string key)
	{
		return CONFIG_Game["energy"][key].ToFloat();
	}

	public static float minsPerEnergy { get { return EnergySetting("minsPerEnergy"); } }
	public static float energyPerDiamond { get { return EnergySetting("energyPerDiamond"); } }
	public static float winCostEnergy { get { return EnergySetting("winCostEnergy"); } }
	public static float winCostEnergyGalactic { get { return EnergySetting("winCostEnergyGalactic"); } }

	public static void RefreshMaxEnergy()
	{
		maxEnergy = EnergySetting("maxEnergy");
	}

	public static void AddEnergy(float amount)
	{
		currentEnergy += amount;
	}

	public static void SaveEnergy()
	{
		SaveGame();
	}
	#endregion

	#region GEN1_VIDEO_REWARDS
	// Each video reward can be claimed again its cooldown minutes (CONFIG_VideoGift["cooldown"]) after it was; the save
	// keeps when, by reward.
	public static DateTime GetVideoRewardAvailTime(VideoReward reward)
	{
		JsonData times = DATA_GAMESAVE["videoRewardTimes"];
		return times.ContainsKey(reward.ToString()) ? new DateTime(times[reward.ToString()].ToLong()) : DateTime.MinValue;
	}

	// The time left until the reward can be claimed, as mm:ss.
	public static string GetVideoRewardCooldown(VideoReward reward)
	{
		TimeSpan left = GetVideoRewardAvailTime(reward) - DateTime.Now;
		return (left > TimeSpan.Zero ? left : TimeSpan.Zero).ToStringHHMMSS(true);
	}

	// Claims the reward when it is available, starting its cooldown; false while it is cooling down.
	public static bool ClaimVideoReward(VideoReward reward)
	{
		if (GetVideoRewardAvailTime(reward) > DateTime.Now)
		{
			return false;
		}
		ResetVideoRewardCooldown(reward);
		return true;
	}

	// Starts the reward's cooldown from now.
	public static void ResetVideoRewardCooldown(VideoReward reward)
	{
		DATA_GAMESAVE["videoRewardTimes"][reward.ToString()] = DateTime.Now.AddMinutes(CONFIG_VideoGift["cooldown"][reward.ToString()].ToFloat()).Ticks;
		SaveGame();
	}

	public static void RemoveAllVideoAdsCooldown()
	{
		DATA_GAMESAVE["videoRewardTimes"] = JsonMapper.ToObject("{}");
		SaveGame();
	}
	#endregion

	#region GEN1_HEROES_EQUIPS
	public static void AddExp(string heroId, float exp)
	{
		DATA_GAMESAVE["bosses"][heroId]["exp"] = (double)(DATA_GAMESAVE["bosses"][heroId]["exp"].ToFloat() + exp);
	}

	// Sets the level of an emblem the player holds (0 when not held), up to the highest emblem level.
	public static void AddEmblem(string emblemId, int level)
	{
		DATA_GAMESAVE["equipped"]["emblems"][emblemId] = Mathf.Min(level, maxEmblemLevel);
	}

	// The stats an emblem raises, with what it adds to each.
	public static Dictionary<string, int> GetEmblemStats(string emblemId)
	{
		Dictionary<string, int> stats = new Dictionary<string, int>();
		JsonData config = CONFIG_Equips["emblem"][emblemId]["stats"];
		for (int i = 0; i < config.Count; i++)
		{
			if (config[i].ToInt() != 0)
			{
				stats[config.GetKeyByIndex(i)] = config[i].ToInt();
			}
		}
		return stats;
	}

	// What the level-th upgrade of a stat adds.
	public static float GetAddedUpgradeAmount(string heroId, string statName, int level)
	{
		return GetUpgradeAmount(statName, level) - GetUpgradeAmount(statName, level - 1);
	}

	// What the hero's upgrades of a stat add now.
	public static float GetCurrentUpgradeAmount(string statName, string heroId)
	{
		return GetUpgradeAmount(statName, DATA_GAMESAVE["bosses"][heroId]["upgrades"][statName].ToInt());
	}
	#endregion

	#region GEN1_GALAXY
	// The walk of a landing on the planet starts over: its path, the enemies defeated on it and the items taken.
	public static void ResetPlanetData(JsonData planetData)
	{
		planetData["currentPath"] = JsonMapper.ToObject("[]");
		planetData["currentDefeatedEnemies"] = JsonMapper.ToObject("[]");
		planetData["takenItemNodes"] = JsonMapper.ToObject("[]");
	}

	// The system boss is weakened (-1) once every other planet of the system is conquered, debuffed (0) once each of their
	// bosses is defeated, else strengthened (1).
	public static int GetSystemBossBuffStatus(string systemId)
	{
		JsonData planets = DATA_GAMESAVE["galaxy"][systemId]["planets"];
		bool allBossesKilled = true;
		bool allConquered = true;
		for (int p = 1; p < planets.Count; p++)
		{
			allBossesKilled &= planets[p]["bossKills"].ToInt() > 0;
			allConquered &= planets[p]["isConquered"].ToBool();
		}
		return allConquered ? -1 : allBossesKilled ? 0 : 1;
	}
	#endregion
}
