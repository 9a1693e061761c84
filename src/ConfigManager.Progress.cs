/*
 * Tracks player progress kept in the shared static JSON save and config objects: achievements,
 * hero counts, skill unlocks, purchases, opened screens, promotions, daily resets and timed
 * events. Counting helpers read DATA_GAMESAVE and feed UpdateAchievement. UpdateAchievement turns
 * a count into per-clone progress through SetAchievementProgress, and crossing a target there
 * grants account experience through AddAccountExp. SortAchievements reorders achievementsData so
 * that BuildAchievementsListData can list it. RefreshPromo reads promoGroupConfig, so
 * InitPromoGroupConfig must run before a daily roll. Writes stay in memory unless a method calls
 * SaveGame, as DailyRefresh and CheckEventSchedules do, and as StartGameEvent and AddAccountExp do
 * when asked.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Facebook.Unity;
using LitJson;

using UnityEngine.Purchasing;
using System.Linq;
using UnityEngine.SceneManagement;

public partial class ConfigManager : UnityEngine.MonoBehaviour
{
    /// <summary>
    /// Achievements
    /// </summary>
    public static JsonData BuildAchievementsListData()
    {
        // Sorting first means the list comes out in the order claimable, in progress, not started,
        // then claimed, because entries are appended in achievementsData's index order.
        SortAchievements();

        // The result replaces the static achievementsListData on each call and that same object is
        // returned, so a caller holding an earlier list keeps the old array.
        achievementsListData = JsonMapper.ToObject("[]");
        for (int i = 0; i < achievementsData.Count; ++i)
        {
            // An achievement with a requires key stays hidden until the achievement it names
            // reaches 100 progress, whether that one is claimed or not, as
            // CheckFinishedAchievement tests.
            if (achievementsData[i].ContainsKey("requires"))
            {
                if (!CheckFinishedAchievement(achievementsData[i]["requires"].ToString()))
                    continue;
            }

            achievementsListData.Add(achievementsData[i]);
        }
        return achievementsListData;
    }

    public static bool CheckUnclaimedAchievement()
    {
        bool isFound = false;
        for (int i = 0; i < achievementsData.Count; ++i)
        {
            JsonData avMain = achievementsData[i];
            string achievementName = achievementsData.GetKeyByIndex(i);

            // Returns true as soon as one achievement has reached 100 progress while isClaimed is
            // still false; claimed entries never count.
            if (!avMain["isClaimed"].ToBool() && avMain["progress"].ToFloat() >= 100)
            {
                isFound = true;
                break;
            }
        }

        return isFound;
    }

    public static bool CheckFinishedAchievement(string achId)
    {
        // Compares progress only, so an achievement that is already claimed also counts as
        // finished; achId must be a key of achievementsData.
        return achievementsData[achId]["progress"].ToFloat() >= 100;
    }

    public static void SortAchievements()
    {
        // Falls back to BuildAchievements when nothing has been loaded yet, before the loop reads
        // Count.
        if (achievementsData == null)
            BuildAchievements();

        JsonData tmpData = new JsonData();
        List<KeyValuePair<string, JsonData>> claimableAchievementGroups = new List<KeyValuePair<string, JsonData>>();
        List<KeyValuePair<string, JsonData>> inProgressAchievementGroups = new List<KeyValuePair<string, JsonData>>();
        List<KeyValuePair<string, JsonData>> notStartedAchievementGroups = new List<KeyValuePair<string, JsonData>>();
        List<KeyValuePair<string, JsonData>> finishedAchievementGroups = new List<KeyValuePair<string, JsonData>>();

        // Each entry lands in exactly one bucket, checked in this order: claimed, then progress at
        // least 100, then above 0, then 0 or below. Example: an unclaimed entry at 100 is
        // claimable, and an unclaimed entry at 40 is in progress.
        for (int i = 0; i < achievementsData.Count; ++i)
        {
            JsonData avMain = achievementsData[i];
            string achievementName = achievementsData.GetKeyByIndex(i);

            if (avMain["isClaimed"].ToBool())
                finishedAchievementGroups.Add(new KeyValuePair<string, JsonData>(achievementName, avMain));
            else if (avMain["progress"].ToFloat() >= 100)
                claimableAchievementGroups.Add(new KeyValuePair<string, JsonData>(achievementName, avMain));
            else if (avMain["progress"].ToFloat() > 0)
                inProgressAchievementGroups.Add(new KeyValuePair<string, JsonData>(achievementName, avMain));
            else
                notStartedAchievementGroups.Add(new KeyValuePair<string, JsonData>(achievementName, avMain));
        }

        // Only the in-progress bucket is sorted, highest progress first because the comparison is
        // negated: progress 30, 80, 55 becomes 80, 55, 30. List.Sort is not stable, so equal
        // values may swap; the other buckets keep their read order.
        inProgressAchievementGroups.Sort(delegate (KeyValuePair<string, JsonData> p1, KeyValuePair<string, JsonData> p2)
        {
            return -1 * p1.Value["progress"].ToFloat().CompareTo(p2.Value["progress"].ToFloat());
        });

        List<KeyValuePair<string, JsonData>> bundle = new List<KeyValuePair<string, JsonData>>();
        bundle.AddRange(claimableAchievementGroups);
        bundle.AddRange(inProgressAchievementGroups);
        bundle.AddRange(notStartedAchievementGroups);
        bundle.AddRange(finishedAchievementGroups);

        // Keys go into a fresh object in bundle order, and the index-based reads elsewhere,
        // achievementsData[i] and GetKeyByIndex, walk that order.
        for (int i = 0; i < bundle.Count; i++)
            tmpData[bundle[i].Key] = bundle[i].Value;

        // The static field is replaced rather than edited, so any earlier reference to
        // achievementsData keeps the old order.
        achievementsData = tmpData;
    }

    public static int GetAchievementLevel(string achId, int timesDone)
    {
        // Returns the highest index among the config thresholds that timesDone has reached, or 0
        // when none is reached or the config has no vars.times. Example: times [1, 5, 10] with
        // timesDone 7 skips 10 and stops at 5, giving 1; timesDone 0 also gives 0.
        int level = 0;
        if (CONFIG_ACHIEVEMENTS[achId].ContainsKey("vars") 
            && CONFIG_ACHIEVEMENTS[achId]["vars"].ContainsKey("times") 
           )
        {
            // Reads CONFIG_ACHIEVEMENTS under the base id, where times is an array of thresholds,
            // walked from the last element down so the first match is the highest one reached.
            JsonData timesArr = CONFIG_ACHIEVEMENTS[achId]["vars"]["times"];
            for (int i = timesArr.Count - 1; i >= 0; --i)
            {
                if (timesArr[i].ToInt() <= timesDone)
                {
                    level = i;
                    break;
                }
            }
        }
        return level;
    }

    public static void SetAchievementProgress(string achId, int timesDone)
    {
        try
        {
            if (achievementsData == null)
                BuildAchievements();

            // Here vars.times is read as a single number from the clone entry in achievementsData,
            // whose id is the base name plus an index, not from the threshold array in the config.
            int timesNeed = achievementsData[achId]["vars"]["times"].ToInt();
            // The unlock branch runs only when the target is met and stored progress is still
            // below 100, so the notification, experience and analytics fire once per achievement.
            // Progress is written after this check, which must keep seeing the old value.
            if (timesDone >= timesNeed && achievementsData[achId]["progress"].ToFloat() < 100)
            {
                Debug.Log("UNLOCKED ACHIEVEMENT: " + achId);
                if (CornerNotification.instance != null)
                    CornerNotification.instance.Show(true, achievementsData[achId]["label"].ToString().ToUpper(), "ACHIEVEMENT UNLOCKED", 5f);
                // Experience is looked up in GetAccExpAdd, with the achievement's level field as
                // the index into the doneAchievement list; no save is requested here.
                AddAccountExp(AccountExpType.doneAchievement, achievementsData[achId]["level"].ToInt());

                AnalyticManager.ReportEventParam("Achievement_Completed", "AchievementID", achId, "Label", achievementsData[achId]["label"].ToString());
            }
            achievementsData[achId]["timesDone"] = timesDone;
            // The 100f factor makes the division floating point. Example: timesNeed 10 with
            // timesDone 3 gives 30, and timesDone 12 gives 120, clamped to 100. Progress can also
            // drop if a smaller timesDone is passed later.
            achievementsData[achId]["progress"] = Mathf.Clamp(Mathf.RoundToInt(100f * timesDone / timesNeed), 0, 100);
        }
        catch (Exception ex)
        {
            // A missing key or a failing call is logged and swallowed, so callers never see it,
            // and steps already done before the failure remain.
            Debug.LogError("SET ACHIEVEMENT PROGRESS EXCEPTION: " + ex.ToString());
        }
    }
    
    public static void UpdateAchievement(Achievement achConfigId, int cloneIndex = -1)
    {
        JsonData tmpData;

        // jsonIntData starts at 0 and only the counting cases change it; the loop after the switch
        // applies it to every clone.
        int i, jsonIntData = 0;
        // Clone ids are this enum name with an index appended, so the first tier is the name
        // followed by "0".
        string achievementName = achConfigId.ToString();

        // Cases that target a single clone call SetAchievementProgress themselves; the other cases
        // only compute jsonIntData.
        switch (achConfigId)
        {
            case Achievement.achievementTutorialFinish:
                if (isAllTutsDone())
                {
                    SetAchievementProgress(achievementName + "0", 1);
                }
                break;
            case Achievement.achievementEmblemsCollector:
                jsonIntData = GetTotalUnlockedEmblems();
                break;
            case Achievement.achievementStarBoss:
                jsonIntData = GetTotalSystemBossesKilled();
                break;
            case Achievement.achievementLevelUp:
                jsonIntData = GetTotalHeroesHaveLevel(3);
                break;
            case Achievement.achievementLevelUpExpert:
                jsonIntData = GetTotalHeroesHaveLevel(5);
                break;
            case Achievement.achievementUpgradeHeroEntry:
                jsonIntData = GetTotalHeroesHaveMinUpgrade(5);
                break;
            case Achievement.achievementUpgradeHeroAdvanced:
                jsonIntData = GetTotalHeroesHaveMinUpgrade(20);
                break;
            case Achievement.achievementUpgradeHeroExpert:
                jsonIntData = GetTotalHeroesHaveMinUpgrade(50);
                break;
            case Achievement.achievementSurvival:
                // Uses GameManager.versusGameIndex as the count, as it stands when this runs.
                jsonIntData = GameManager.versusGameIndex;
                Debug.Log(">>>> achievementSurvival " + jsonIntData);
                break;
            case Achievement.achievementPlayVersus:
                jsonIntData = DATA_GAMESAVE["versusPlays"].ToInt();
                break;
            case Achievement.achievementWinVersus:
                jsonIntData = DATA_GAMESAVE["versusWins"].ToInt();
                break;
            case Achievement.achievementCommander:
                jsonIntData = GetTotalHeroesUnlocked();
                break;
            case Achievement.achievementRelativeTeam:
                {
                    // Each heroGroup string in the config maps to the clone with the same index. A
                    // clone is set to 1 once its whole group is in teamHeroes, and it is never set
                    // back here.
                    i = 0;
                    for (; i < CONFIG_ACHIEVEMENTS[achievementName]["vars"]["heroGroup"].Count; ++i)
                    {
                        string heroGroup = CONFIG_ACHIEVEMENTS[achievementName]["vars"]["heroGroup"][i].ToString();
                        if (GetHeroesTeamedUp(heroGroup))
                        {
                            SetAchievementProgress(achievementName + i, 1);
                        }
                    }
                    break;
                }
            case Achievement.achievementClassCollectAll:
                SetAchievementProgress(achConfigId.ToString() + "0", GetTotalClassesUnlocked());
                break;
            case Achievement.achievementClassCollect:
                // cloneIndex picks both the clone id and the class name in vars.class, so callers
                // must pass a valid index rather than the default -1. The name is upper-cased
                // before Enum.Parse, which throws when it is not a HeroClass member.
                SetAchievementProgress(achievementName + cloneIndex, GetTotalHeroesUnlockedOfClass((HeroClass)Enum.Parse(typeof(HeroClass), CONFIG_ACHIEVEMENTS[achievementName]["vars"]["class"][cloneIndex].ToString().ToUpper())));
                break;
            case Achievement.achievementDefeatHero:
                // cloneIndex also selects the hero from baseHeroIds, and only wins in
                // GameType.Galaxy are counted.
                SetAchievementProgress(achievementName + cloneIndex, GetTotalWinsAgainstHero(baseHeroIds[cloneIndex], GameType.Galaxy));
                break;
            case Achievement.achievementGoldMiner:
                jsonIntData = GoldGained;
                break;
            case Achievement.achievementNobodyLikesAds:
                // Progress is 1 when isAdsEnabled is false and 0 otherwise.
                SetAchievementProgress(achievementName + "0", DATA_GAMESAVE["isAdsEnabled"].ToBool() ? 0 : 1);
                break;
            default:
                break;
        }
        // This loop runs after every case whose config has a vars.times array, writing jsonIntData
        // to clones 0 to Count-1. With three times entries, name0, name1 and name2 each get the
        // same count against their own target.
        if (CONFIG_ACHIEVEMENTS[achievementName].ContainsKey("vars")
            && CONFIG_ACHIEVEMENTS[achievementName]["vars"].ContainsKey("times"))
        {
            tmpData = CONFIG_ACHIEVEMENTS[achievementName]["vars"]["times"];
            if (tmpData.IsArray)
            {
                i = 0;
                for (; i < tmpData.Count; ++i)
                {
                    SetAchievementProgress(achievementName + i, jsonIntData);
                }
            }
        }
    }

    public static bool GetHeroesTeamedUp(string heroGroup)
    {
        bool isTeamedUp = true;
        // Group names are separated by '|'. A group counts only when every name appears in
        // teamHeroes, and the loop stops at the first missing name. Example: "a|b" needs both a
        // and b.
        string[] heroNames = heroGroup.Split(new char[] { '|' });
        for (int j = 0; j < heroNames.Length; ++j)
        {
            if (!DATA_GAMESAVE["teamHeroes"].ContainsString(heroNames[j]))
            {
                isTeamedUp = false;
                break;
            }
        }
        return isTeamedUp;
    }

    public static int GetTotalWinsAgainstHero(string heroId, GameType gameType)
	{
		// Indexes the hero under bosses, then winsAgainst by the GameType name used as a string
		// key.
		return DATA_GAMESAVE["bosses"][heroId]["winsAgainst"][gameType.ToString()].ToInt();
	}
		
	public static int GetTotalHeroesUnlockedOfClass(HeroClass hClass)
	{
        int total = 0;

        // Counts unlocked entries across all of bosses, matching the class through GetHeroClass on
        // each entry's key.
        for (int j = 0; j < DATA_GAMESAVE["bosses"].Count; ++j)
        {
            if (DATA_GAMESAVE["bosses"][j]["unlocked"].ToBool() 
                && GetHeroClass(DATA_GAMESAVE["bosses"].GetKeyByIndex(j)) == hClass)
                total++;
        }
        return total;
        
    }

    public static int GetTotalClassesUnlocked()
    {
        // Collects the distinct type values from CONFIG_CHARACTERS for unlocked heroes, so the
        // result is the number of different types. Example: unlocked heroes of types 1, 1 and 3
        // give 2.
        List<int> classes = new List<int>();

        for (int j = 0; j < DATA_GAMESAVE["bosses"].Count; ++j)
        {
            if (DATA_GAMESAVE["bosses"][j]["unlocked"].ToBool())
            {
                int herClass = CONFIG_CHARACTERS[DATA_GAMESAVE["bosses"].GetKeyByIndex(j)]["type"].ToInt();
                if (!classes.Contains(herClass))
                    classes.Add(herClass);
            }
        }
        return classes.Count;
        
    }

    public static int GetTotalHeroesUnlocked()
    {
        int total = 0;

        // Counts every unlocked entry in bosses, not only those listed in baseHeroIds.
        for (int j = 0; j < DATA_GAMESAVE["bosses"].Count; ++j)
        {
            if (DATA_GAMESAVE["bosses"][j]["unlocked"].ToBool())
                total++;
        }
        return total;
        
    }
    
    public static int GetHeroMinUpgradeLevel(string heroId)
    {
        // Starting at 50 caps the result at 50. A hero with no upgrade entries returns 50, so it
        // passes every threshold UpdateAchievement uses (5, 20 and 50). Example: upgrades [12, 7,
        // 30] give 7.
        int minUpgradeLevel = 50;
        JsonData upgradeJson = DATA_GAMESAVE["bosses"][heroId]["upgrades"];
        for (int j = 0; j < upgradeJson.Count; ++j)
        {
            int upgradeLevel = upgradeJson[j].ToInt();
            if (upgradeLevel < minUpgradeLevel)
                minUpgradeLevel = upgradeLevel;
        }
        return minUpgradeLevel;
    }

    public static int GetTotalHeroesHaveMinUpgrade(int upgradeLevel)
    {
        int total = 0;
        // Only ids in baseHeroIds are checked. A hero counts when its lowest upgrade is at least
        // upgradeLevel, so a single low upgrade keeps it out.
        for (int i = 0; i < baseHeroIds.Length; ++i)
        {
            if (GetHeroMinUpgradeLevel(baseHeroIds[i]) >= upgradeLevel)
                total++;
        }
        return total;
    }

    public static int GetTotalHeroesHaveLevel(int level)
    {
        int total = 0;

        // Uses the same pattern with GetHeroLevel over baseHeroIds.
        for (int j = 0; j < baseHeroIds.Length; ++j)
        {
            if (GetHeroLevel(baseHeroIds[j]) >= level)
                total++;
        }
        return total;
    }

    public static int GetTotalSystemBossesKilled()
    {
        int total = 0;

        // Counts the galaxy entries whose finalBossKilled flag is set.
        for (int j = 0; j < DATA_GAMESAVE["galaxy"].Count; ++j)
        {
            if (DATA_GAMESAVE["galaxy"][j]["finalBossKilled"].ToBool())
                total++;
        }
        return total;
    }

    public static int GetTotalUnlockedSystems()
    {
        int total = 0;

        // Counts the galaxy entries flagged isUnlocked.
        for (int j = 0; j < DATA_GAMESAVE["galaxy"].Count; ++j)
        {
            if (DATA_GAMESAVE["galaxy"][j]["isUnlocked"].ToBool())
                total++;
        }
        return total;
    }

    public static int GetTotalUnlockedEmblems()
    {
        // Returns -1 when no save is loaded; UpdateAchievement passes that value on unchanged.
        if (DATA_GAMESAVE == null)
            return -1;

        int total = 0;
        for (int j = 0; j < DATA_GAMESAVE["equipped"]["emblems"].Count; ++j)
        {
            // An equipped emblem slot counts when its value is above 0; values of 0 or less are
            // skipped.
            if (DATA_GAMESAVE["equipped"]["emblems"][j].ToInt() > 0)
                total++;
        }

        return total;
    }

    public static bool AnyHeroHasSkill(int skillIndex)
    {
        Debug.Log("CHECK ANY HERO HAS SKILL " + skillIndex);
        for (int i = 0; i < DATA_GAMESAVE["bosses"].Count; ++i)
        {
            // skillIndex indexes each hero's unlockSkill array directly, and the first hero with
            // that flag set ends the search.
            if (DATA_GAMESAVE["bosses"][i]["unlockSkill"][skillIndex].ToBool())
                return true;
        }
        return false;
    }
    /// <summary>
    /// Skills
    /// </summary>
    public static bool CheckUnlockSkill(string idHero, int indexSkill)
    {
        // unlock maps upgrade keys to the minimum level each must reach. The hero's matching
        // entries under upgrades are compared key by key, and any shortfall returns false with
        // nothing changed.
        JsonData data = ConfigManager.CONFIG_CHARACTERS[idHero]["skill_" + indexSkill]["unlock"];
        for (int j = 0; j < ConfigManager.CONFIG_CHARACTERS[idHero]["skill_" + indexSkill]["unlock"].Count; j++)
        {
            if (DATA_GAMESAVE["bosses"][idHero]["upgrades"][data.GetKeyByIndex(j)].ToInt() < data[j].ToInt())
            {
                return false;
            }
        }
        // When every requirement is met, skills 2 and 3 set unlockSkill at index - 1 (skill 2 sets
        // element 1), skill 4 sets isTransUnlocked and skill 5 sets isSonicBlastUnlocked. Any
        // other index just returns true.
        if (indexSkill == 2 || indexSkill == 3)
        {
            // Checking the flag first means the popup shows only on the call that unlocks it;
            // later calls still return true.
            if (!DATA_GAMESAVE["bosses"][idHero]["unlockSkill"][indexSkill - 1].ToBool())
            {
                DATA_GAMESAVE["bosses"][idHero]["unlockSkill"][indexSkill - 1] = true;
                // The popup is skipped when GUIManager2.instance is null; the flag is set either
                // way, and nothing is saved here.
                if (GUIManager2.instance != null)
                {
                    PopUpWarning.instance.Show("SKILL " + indexSkill + " UNLOCKED", "Congratulations! " + CONFIG_CHARACTERS[idHero]["skill_" + indexSkill]["nameSkill"].ToString() + " has been unlocked for " + CONFIG_CHARACTERS[idHero]["name"] + ".");
                }
            }
        }
        else if (indexSkill == 4)
        {
            if (!DATA_GAMESAVE["bosses"][idHero]["isTransUnlocked"].ToBool())
            {
                DATA_GAMESAVE["bosses"][idHero]["isTransUnlocked"] = true;
                if (GUIManager2.instance != null)
                {
                    PopUpWarning.instance.Show("TRUE FORM UNLOCKED", "Congratulations! " + CONFIG_CHARACTERS[idHero]["skill_" + 4]["nameSkill"].ToString() + " has been unlocked for " + CONFIG_CHARACTERS[idHero]["name"] + ".");
                }
            }
        }
        else if (indexSkill == 5)
        {
            if (!DATA_GAMESAVE["bosses"][idHero]["isSonicBlastUnlocked"].ToBool())
            {
                DATA_GAMESAVE["bosses"][idHero]["isSonicBlastUnlocked"] = true;
                if (GUIManager2.instance != null)
                {
                    PopUpWarning.instance.Show("SONIC BLAST UNLOCKED", "Congratulations! " + CONFIG_CHARACTERS[idHero]["skill_" + 5]["nameSkill"].ToString() + " has been unlocked for " + CONFIG_CHARACTERS[idHero]["name"] + ".");
                }
            }
        }
        return true;
    }

    public static bool isAllTutsDone()
    {
        // Either finishing or skipping the tutorial counts as done.
        return DATA_GAMESAVE["doneTutorialGUI"].ToBool() || DATA_GAMESAVE["skippedTutorialGUI"].ToBool();
    }

    public static void RecordIAP(string sku, Product product, IAPLocation location)
    {
        try
        {
            // Tracking uses these defaults, 1 in USD, when no product is passed; a product
            // replaces sku, price and currency with its store values.
            decimal price = 1;
			string currencyCode = "USD";

            // Creates the IAP and packs objects on first use, so AddOrSetInt has a target.
            if (!DATA_GAMESAVE.ContainsKey("IAP"))
                DATA_GAMESAVE["IAP"] = JsonMapper.ToObject("{}");

            if (!DATA_GAMESAVE["IAP"].ContainsKey("packs"))
                DATA_GAMESAVE["IAP"]["packs"] = JsonMapper.ToObject("{}");

            if (product != null)
            {
                sku = product.definition.id;
                price = product.metadata.localizedPrice;
				currencyCode = product.metadata.isoCurrencyCode;
            }
                
            // Records the sku under IAP.packs through AddOrSetInt, before and regardless of the
            // tracking checks below.
            DATA_GAMESAVE["IAP"]["packs"].AddOrSetInt(sku, 1);


            // Tracking and analytics are skipped when isLoggedInDebug is set or when running in
            // the Windows editor; the Facebook purchase event also needs a product.
            if (!isLoggedInDebug && Application.platform != RuntimePlatform.WindowsEditor)
            {
				TrackAppflyerPurchase(sku, (float)price, currencyCode);

                AnalyticManager.ReportEventParam("IAP", "PackSku", sku, "Location", location.ToString());

				if (product != null)
				{
					string description = product.metadata.localizedDescription;
					PushPurchaseEventFB((float)price, currencyCode, sku, description);
				}
            }
        }
        catch (Exception ex)
        {
            // Errors are only logged, so a failed record never reaches the caller.
            Debug.Log("EXCEPTION: " + ex.ToString());
        }
    }


    public static void PushPurchaseEventFB(float price, string currencyCode, string sku, string des)
    {
		// The sku goes under both ProductID and fb_content_id, and the price is passed to
		// FB.LogPurchase as a float.
		Dictionary<string, object> iapParams = new Dictionary<string, object>();
		iapParams["ProductID"] = sku;
		iapParams["fb_content_id"] = sku;
		FB.LogPurchase(price, currencyCode, iapParams);
    }

    public static bool isScreenEverOpened(ScreenIds id)
    {
        // Screen ids are stored by enum name in the openedScreens array.
        return DATA_GAMESAVE["openedScreens"].ContainsString(id.ToString());
    }

    public static void MarkScreenEverOpened(ScreenIds id)
    {
        // The check keeps each name in the array only once; the save is not written here.
        if (!isScreenEverOpened(id))
        {
            DATA_GAMESAVE["openedScreens"].Add(id.ToString());
        }
    }

    public static int GetMaxPowerRating()
    {
        // The reference value is the Training max stats of one fixed hero id.
        return HeroStats.GetMaxHeroStats("Goku", GameType.Training).powerRating;
    }

    public static void InitPromoGroupConfig()
    {
        // The config is rebuilt from scratch: one empty object per key of CONFIG_Game promo, then
        // each promo_pack entry is placed under its group key, keyed by pack id. A pack whose
        // group is not a promo key has no prepared object to go into.
        promoGroupConfig = JsonMapper.ToObject("{}");
        for (int i = 0; i < CONFIG_Game["promo"].Count; ++i)
        {
            promoGroupConfig[CONFIG_Game["promo"].GetKeyByIndex(i)] = JsonMapper.ToObject("{}");
        }
        for (int i = 0; i < CONFIG_Equips["promo_pack"].Count; ++i)
        {
            promoGroupConfig[CONFIG_Equips["promo_pack"][i]["group"].ToString()][CONFIG_Equips["promo_pack"].GetKeyByIndex(i)] = CONFIG_Equips["promo_pack"][i];
        }
    }

    public static void RefreshPromo(bool markNew = true, string forceExcludeItem = null, bool forceRefreshAll = false)
    {
        // Diamond count, used below to pick gemWeight bonuses.
        int gem = DATA_GAMESAVE["diamond"].ToInt();
        long toApplyLastRefreshDate = 0;
        DateTime today = FirebaseMP.GetServerTime();

        int daysFromFirstLaunch = GetDaysFromFirstLaunch();
        JsonData starterPackIds = CONFIG_Game["starterPacks"];
        // The starter period covers days 0 through the number of starter packs. Example: with 3
        // starter packs, days 0, 1 and 2 offer the pack at that index, day 3 offers all three, and
        // from day 4 the daily group is rolled.
        bool isStarterPackPeirod = daysFromFirstLaunch <= starterPackIds.Count;

        // nextRefresh is stored as DateTime ticks; a value of 0 gives DateTime.MinValue, which is
        // always due.
        DateTime oldRefreshDate = new DateTime(DATA_GAMESAVE["promo"]["nextRefresh"].ToLong());
        string configGroup = (isStarterPackPeirod ? "starter" : "daily");
        // A refresh happens when it is forced, when the promo object is empty, when nextRefresh
        // has passed, or when an item must be excluded.
        bool needRefresh = forceRefreshAll || DATA_GAMESAVE["promo"].Count == 0 || oldRefreshDate <= today
            || !string.IsNullOrEmpty(forceExcludeItem);

        List<string> toAppendPackIds = new List<string>();
        if (needRefresh)
        {
            // The exclude list is read before promo is wiped, and forceExcludeItem is added to it
            // at most once.
            JsonData forceExcludeList = null;
            if (DATA_GAMESAVE["promo"].ContainsKey("exclude"))
            {
                forceExcludeList = DATA_GAMESAVE["promo"]["exclude"];
            }
            if (!string.IsNullOrEmpty(forceExcludeItem))
            {
                if (forceExcludeList == null)
                    forceExcludeList = JsonMapper.ToObject("[]");
                if (!forceExcludeList.ContainsString(forceExcludeItem))
                    forceExcludeList.Add(forceExcludeItem);
            }

            // Wiping promo drops the old exclude list. It is written back only in the starter
            // period, so in the daily branch exclusions apply to this roll only.
            DATA_GAMESAVE["promo"] = JsonMapper.ToObject("{}");
            // The next refresh is one day after the current server time, not at a fixed hour.
            DATA_GAMESAVE["promo"]["nextRefresh"] = today.AddDays(1).Ticks;

            if (isStarterPackPeirod)
            {
                if (forceExcludeList != null)
                    DATA_GAMESAVE["promo"]["exclude"] = forceExcludeList;

                // On days before the last starter index, only that day's pack is offered; on the
                // final starter day, every starter pack that is not excluded is offered.
                if (daysFromFirstLaunch < starterPackIds.Count)
                {
                    string newPackId = starterPackIds[daysFromFirstLaunch].ToString();
                    if (forceExcludeList == null || !forceExcludeList.ContainsString(newPackId))
                        toAppendPackIds.Add(newPackId);
                }
                else
                {
                    for (int i = 0; i < starterPackIds.Count; ++i)
                    {
                        string newPackId = starterPackIds[i].ToString();
                        if (forceExcludeList == null || !forceExcludeList.ContainsString(newPackId))
                            toAppendPackIds.Add(newPackId);
                    }
                }
            }
            else
            {
                List<float> chances = new List<float>();
                List<string> chanceKeys = new List<string>();
                // Each pack in the group that is not excluded starts from its base weight.
                for (int i = 0; i < promoGroupConfig[configGroup].Count; ++i)
                {
                    if (forceExcludeList != null && forceExcludeList.ContainsString(promoGroupConfig[configGroup].GetKeyByIndex(i)))
                        continue;
                    JsonData thisChance = promoGroupConfig[configGroup][i];
                    int weight = thisChance["weight"].ToInt();
                    if (thisChance.ContainsKey("gemWeight"))
                    {
                        // gemWeight keys are gem thresholds stored as strings. Walking from the
                        // last key down, the first threshold the player's gems reach adds its
                        // bonus, which assumes the keys are ascending. Example: weight 10,
                        // gemWeight {"0":0,"500":5,"2000":15} and 800 gems skip 2000 and add 5,
                        // giving 15.
                        for (int j = thisChance["gemWeight"].Count - 1; j >= 0; --j)
                        {
                            int gemThreshold = int.Parse(thisChance["gemWeight"].GetKeyByIndex(j));
                            if (gem >= gemThreshold)
                            {
                                weight += thisChance["gemWeight"][j].ToInt();
                                break;
                            }
                        }
                    }

                    // Packs with a total weight of 0 or less never enter the roll.
                    if (weight > 0)
                    {
                        chances.Add(weight);
                        chanceKeys.Add(promoGroupConfig[configGroup].GetKeyByIndex(i));
                    }
                }

                // forceExcludeItem is removed from the candidates only while more than one
                // remains, so this step never empties the list. Both lists are trimmed at the same
                // index to stay aligned.
                if (chances.Count > 1 && forceExcludeItem != null)
                {
                    if (chanceKeys.Contains(forceExcludeItem))
                    {
                        chances.RemoveAt(chanceKeys.IndexOf(forceExcludeItem));
                        chanceKeys.Remove(forceExcludeItem);
                    }
                }

                // RollChance returns an index into the weights, and the key at that index becomes
                // the single daily pack; with no candidates nothing is offered.
                if (chances.Count > 0)
                    toAppendPackIds.Add(chanceKeys[EvneLin.Utils.RollChance(chances.ToArray())]);
            }

            // packIds is replaced by this refresh's picks, which may be empty.
            DATA_GAMESAVE["promo"]["packIds"] = JsonMapper.ToObject("[]");
            if (toAppendPackIds.Count > 0)
            {
                foreach (string thisToAppend in toAppendPackIds)
                    DATA_GAMESAVE["promo"]["packIds"].Add(thisToAppend);
            }

            // A non-zero value marks that a refresh happened, which the markNew check at the end
            // relies on.
            toApplyLastRefreshDate = today.Ticks;
        }

        // Without a refresh the saved packIds are offered again; this reads promo.packIds, so the
        // save must already hold it.
        if (toAppendPackIds.Count == 0 && DATA_GAMESAVE["promo"]["packIds"].Count > 0)
        {
            for (int i = 0; i < DATA_GAMESAVE["promo"]["packIds"].Count; ++i)
            {
                toAppendPackIds.Add(DATA_GAMESAVE["promo"]["packIds"][i].ToString());
            }
        }

        refreshedPromo = true;

        // The promo category is rebuilt on every call, and the active packs go in as the config
        // entries themselves, keyed by pack id.
        categorizedInventoryConfig["promo"] = JsonMapper.ToObject("{}");

        foreach (string thisPackId in toAppendPackIds)
        {
            categorizedInventoryConfig["promo"][thisPackId] = CONFIG_Equips["promo_pack"][thisPackId];
        }

        // The other starter packs, or in the daily period every non-active pack whose id does not
        // contain "starter", are also listed through CloneDataFull with discount removed. Within
        // this category, only active packs keep a discount key.
        if (isStarterPackPeirod)
        {
            for (int i = 0; i < starterPackIds.Count; ++i)
            {
                string thisPackId = starterPackIds[i].ToString();
                if (!toAppendPackIds.Contains(thisPackId))
                {
                    categorizedInventoryConfig["promo"][thisPackId] = CONFIG_Equips["promo_pack"][thisPackId].CloneDataFull();
                    categorizedInventoryConfig["promo"][thisPackId].Remove("discount");
                }
            }
        }
        else
        {
            for (int i = 0; i < CONFIG_Equips["promo_pack"].Count; ++i)
            {
                string thisPackId = CONFIG_Equips["promo_pack"].GetKeyByIndex(i);
                if (!toAppendPackIds.Contains(thisPackId) && !thisPackId.Contains("starter"))
                {
                    categorizedInventoryConfig["promo"][thisPackId] = CONFIG_Equips["promo_pack"][thisPackId].CloneDataFull();
                    categorizedInventoryConfig["promo"][thisPackId].Remove("discount");
                }
            }
        }

        // promoSeen is reset only after an actual refresh, and only when markNew is true.
        if (markNew && toApplyLastRefreshDate > 0)
        {
            DATA_GAMESAVE["promoSeen"] = false;
        }
    }

    public static void RenewPopUpSaleQueue()
    {
        // The ads_seq remote value becomes both the full queue and the current queue and is stored
        // in the save; nothing is written to disk here.
        popUpSaleQueue = SBRemoteConfig.GetValue(RemoteConfigKey.ads_seq);
        curPopUpSaleQueue = popUpSaleQueue;
        DATA_GAMESAVE["popUpSaleQueue"] = curPopUpSaleQueue;
    }

    public static void DailyRefresh(bool forced = false)
    {
        Debug.Log("DAILY REFRESH " + forced);
        DateTime today = FirebaseMP.Today;
        // Runs when forced or when the stored dailyRefresh ticks are before FirebaseMP.Today.
        // Storing today's ticks first makes later calls that day skip, and a stored 0 is the
        // earliest date, so a fresh save refreshes at once.
        if (forced || new DateTime(DATA_GAMESAVE["dailyRefresh"].ToLong()) < today)
        {
            DATA_GAMESAVE["dailyRefresh"] = today.Ticks;
            // Every entry of refreshed is set to 0, whatever its key.
            for (int i = 0; i < DATA_GAMESAVE["refreshed"].Count; ++i)
            {
                DATA_GAMESAVE["refreshed"][i] = 0;
            }
            
            DATA_GAMESAVE["TX_scansToday"] = 0;
			DATA_GAMESAVE["TX_epicsToday"] = 0;

            RenewPopUpSaleQueue();
            SaveGame();
        }
    }

    public void FixEvent_ftx2()
    {
        // Restarts ftx2 when it has been started (end above 0) but has no next time stored.
        // StartGameEvent writes next only when the event config has repeatAfter; without it this
        // condition stays true, and each call pushes end forward again.
        string gEvent = GameEvent.ftx2.ToString();
        if (DATA_GAMESAVE["events"].ContainsKey(gEvent)
           && DATA_GAMESAVE["events"][gEvent]["end"].ToLong() > 0
           && !DATA_GAMESAVE["events"][gEvent].ContainsKey("next")
           )
            StartGameEvent(GameEvent.ftx2, true);
    }

    public static bool CheckEventSchedules()
    {
        bool eventStarted = false;
        DateTime now = FirebaseMP.GetServerTime();
        // Each event whose next start is above 0 and at or before server time is restarted. Every
        // such key must be a GameEvent name, because Enum.Parse throws otherwise.
        for (int i = 0; i < DATA_GAMESAVE["events"].Count; ++i)
        {
            if (DATA_GAMESAVE["events"][i].ContainsKey("next"))
            {
                long nextEventStart = DATA_GAMESAVE["events"][i]["next"].ToLong();
                if (nextEventStart > 0)
                {
                    DateTime next = new DateTime(nextEventStart);
                    if (next <= now)
                    {
                        GameEvent gEvent = (GameEvent)Enum.Parse(typeof(GameEvent), DATA_GAMESAVE["events"].GetKeyByIndex(i));
                        // StartGameEvent saves on each start here, and one more save follows the
                        // loop when anything started.
                        StartGameEvent(gEvent, true);
                        eventStarted = true;
                    }
                }
            }
        }

        if (eventStarted)
            SaveGame();

        return eventStarted;
    }

    public static DateTime GetEventEndDate(GameEvent eId)
    {
        string eName = eId.ToString();
        // An event that was never started gives the default DateTime, which is earlier than any
        // real end time.
        if(DATA_GAMESAVE["events"].ContainsKey(eName))
            return new DateTime(DATA_GAMESAVE["events"][eName]["end"].ToLong());
        return new DateTime();
    }

    public static void StartGameEvent(GameEvent eId, bool saveGame = true)
    {
        DateTime now = FirebaseMP.GetServerTime();
        string eName = eId.ToString();
        // Duration and repeatAfter are in days and may be fractional; for example, 0.5 is 12
        // hours.
        TimeSpan eDuration = TimeSpan.FromDays(CONFIG_Game["events"][eName]["duration"].ToFloat());
        if (!DATA_GAMESAVE["events"].ContainsKey(eName))
            DATA_GAMESAVE["events"][eName] = JsonMapper.ToObject("{}");
        DATA_GAMESAVE["events"][eName]["end"] = (now + eDuration).Ticks;
        // next is measured from the new end: a duration of 3 and repeatAfter of 4, started at time
        // T, give end T+3 days and next T+7 days. Without repeatAfter, any stored next is left as
        // it was.
        if (CONFIG_Game["events"][eName].ContainsKey("repeatAfter"))
            DATA_GAMESAVE["events"][eName]["next"] = (now + eDuration + TimeSpan.FromDays(CONFIG_Game["events"][eName]["repeatAfter"].ToFloat())).Ticks;

        if (saveGame)
            SaveGame();
    }

    public static void CheckGameEvents()
    {
        // ftx2 is started for the first time only while its end is still 0 and the tutorial is
        // done. It is started without saving, so that start reaches disk only if
        // CheckEventSchedules starts an event and saves.
        if (DATA_GAMESAVE["events"][GameEvent.ftx2.ToString()]["end"].ToLong() == 0   // first time
            && DATA_GAMESAVE["doneTutorialGUI"].ToBool())  // so avoid seeing popup FTX2 when tutorial isnt end
        {
            StartGameEvent(GameEvent.ftx2, false);
        }

        CheckEventSchedules();
    }

    public static string GetRandomEmblemId()
    {
        // Picks a random key from the emblem config.
        return CONFIG_Equips["emblem"].GetKeyByIndex(CONFIG_Equips["emblem"].GetRandomIndex());
    }
    public static int GetAccountPower()
    {
        int power = 0;
        // Sums powerRating over unlocked heroes in baseHeroIds only, using their Training stats.
        for (int i=0; i<baseHeroIds.Length; ++i)
        {
            if (DATA_GAMESAVE["bosses"][baseHeroIds[i]]["unlocked"].ToBool())
            {
                HeroStats stats = HeroStats.GetPlayerHeroStats(baseHeroIds[i], GameType.Training);
                power += stats.powerRating;
            }
        }
        return power;
	}

    public static void AddAccountExp(AccountExpType acType, int index = 0, bool save = false)
    {
        // The amount comes from the accountExp config. curExp is the value before the add, and it
        // is passed to the notification together with toAdd.
        int toAdd = GetAccExpAdd(acType, index);
        
        int curExp = UserStats.GetFromMyStats(UserStatType.userExp);
        UserStats.AddToMyStats(UserStatType.userExp, toAdd, true);

        // The leaderboard and the AccountLevel user property both use the level after the
        // experience is added.
        MPLeaderboard.SetScore(LeaderboardType.acclevel, (int)GetMyAccountLevel(), true);

        if (AccExpNotification.instance != null)
            AccExpNotification.instance.Show(null, true, acType, index, toAdd, curExp, 5f);

        // Saving is opt-in; SetAchievementProgress calls this without save.
        if (save)
            SaveGame();

        AnalyticManager.SetUserProperty("AccountLevel", GetMyAccountLevel().ToString());
    }

    public static int GetAccExpAdd (AccountExpType acType, int index = 0)
    {
        // Indexes accountExp by the type name and then by index; that index must exist in the
        // list.
        return CONFIG_Game["accountExp"][acType.ToString()][index].ToInt();
    }
}
