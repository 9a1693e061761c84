/*
 * Builds, advances and rewards daily quests and achievements, merges an older save into the
 * current one, records galaxy progress after a won fight, and offers small lookups for rewards,
 * sprites, boosters and UI sounds. All state lives in the shared JSON trees DATA_GAMESAVE and the
 * CONFIG_* nodes, and many methods change DATA_GAMESAVE in place without saving, so the caller
 * decides when changes persist. Daily quests flow from RandomizeDailyQuests, which writes
 * dailyQuestsData into the save, through the UpdateDailyQuests_* hooks, which match quest vars and
 * call AdvanceDailyQuest. Completing an ordinary quest in turn advances the "bonus" quest. Galaxy
 * ids and indexes are converted through the key order of CONFIG_GALAXY.
 */
using System.Collections.Generic;
using LitJson;
using EvneLin;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public partial class ConfigManager : MonoBehaviour
{
    #region QUESTS_ACHIEVEMENTS_DEF
    /// <summary>
    /// Advances every unclaimed daily quest whose vars.useId equals useId exactly, by times uses. A
    /// zero or negative count does nothing, so callers can pass raw deltas.
    /// </summary>
    public static void UpdateDailyQuests_UseItem(string useId, int times)
    {
        if (times <= 0)
        {
            return;
        }

        for (int i = 0; i < dailyQuestsData.Count; i++)
        {
            // ContainsKey is tested first, so quests without a useId var are skipped, including
            // the bonus quest whose vars hold only times and questsDone.
            if (dailyQuestsData[i]["vars"].ContainsKey("useId") && !dailyQuestsData[i]["isClaimed"].ToBool() && dailyQuestsData[i]["vars"]["useId"].ToString() == useId)
            {
                // The loop index is turned back into the quest key because AdvanceDailyQuest looks
                // quests up by id.
                AdvanceDailyQuest(dailyQuestsData.GetKeyByIndex(i), times);
            }
        }
    }

    /// <summary>
    /// Same matching as UpdateDailyQuests_UseItem but on vars.upgradeStat, where the config value
    /// "any" matches every stat id; one upgrade per call by default.
    /// </summary>
    public static void UpdateDailyQuests_UpgradeStat(string upgradeStatId, int times = 1)
    {
        if (times <= 0)
        {
            return;
        }

        for (int i = 0; i < dailyQuestsData.Count; i++)
        {
            if (dailyQuestsData[i]["vars"].ContainsKey("upgradeStat") && !dailyQuestsData[i]["isClaimed"].ToBool())
            {
                string sought = dailyQuestsData[i]["vars"]["upgradeStat"].ToString();
                if (sought == "any" || sought == upgradeStatId)
                {
                    AdvanceDailyQuest(dailyQuestsData.GetKeyByIndex(i), times);
                }
            }
        }
    }

    /// <summary>
    /// Adds times to a quest's timesDone, recomputes its 0 to 100 progress, and on the call that
    /// completes it grants account exp and feeds the bonus quest. An unknown id only logs a
    /// warning.
    /// </summary>
    public static void AdvanceDailyQuest(string questId, int times = 1)
    {
        if (!dailyQuestsData.ContainsKey(questId))
        {
            Debug.LogWarning("No such quest id in the list: " + questId);
            return;
        }

        int timesDone = dailyQuestsData[questId]["timesDone"].ToInt();
        int timesNeeded = dailyQuestsData[questId]["vars"]["times"].ToInt();
        // A quest that is already complete is left untouched, so later calls cannot grant the
        // completion rewards a second time.
        if (timesDone >= timesNeeded)
        {
            return;
        }
        // timesDone can overshoot: 4 done plus 3 with 5 needed stores 7. Only progress is clamped.
        timesDone += times;
        dailyQuestsData[questId]["timesDone"] = timesDone;
        // Worked values: 2 of 3 gives RoundToInt(66.67) = 67; 7 of 5 gives 140, clamped to 100.
        dailyQuestsData[questId]["progress"] = Mathf.Clamp(Mathf.RoundToInt(100f * timesDone / timesNeeded), 0, 100);

        // Counts quests now at 100 progress, this one included, and passes count - 1 to
        // AddAccountExp, so the first quest finished passes 0 and the second passes 1.
        if (questId != "bonus" && timesDone >= timesNeeded)
        {
            int count = 0;
            for (int i = 0; i < dailyQuestsData.Count; i++)
            {
                if (dailyQuestsData[i]["progress"].ToFloat() >= 100f)
                {
                    count++;
                }
            }
            AddAccountExp(AccountExpType.doneDailyQuest, count - 1, false);
            UserStats.AddToMyStats(UserStatType.dailyQuestsDone, 1, true);
            // The bonus quest's vars.times equals the number of ordinary quests, so it reaches 100
            // only once all of them are done. In the tutorial set no bonus entry exists, and this
            // call just logs a warning.
            AdvanceDailyQuest("bonus", 1);
            AnalyticManager.ReportEventParam("DailyQuest", new string[] { "QuestID", questId });
        }
        if (questId == "bonus" && timesDone >= timesNeeded)
        {
            // Finishing the bonus quest itself awards exp with a fixed amount argument of 3.
            AddAccountExp(AccountExpType.doneDailyQuest, 3, false);
        }
        Debug.Log(">>>> AdvanceDailyQuest " + questId + " done " + timesDone + "/" + timesNeeded);
    }

    public static void SkipAllTuts()
    {
        // Regenerates the quests; if dailyQuestRandomTime is still 0 this yields the tutorial
        // quest set.
        RandomizeDailyQuests();
    }

    /// <summary>
    /// Replaces the save's dailyQuests with a new set. On the first run (stored time 0) it creates
    /// only tutorialQuest1 from specialQuests, without a bonus quest. Otherwise it picks
    /// numQuestsPerDay entries from quests and appends a bonus quest.
    /// </summary>
    public static void RandomizeDailyQuests()
    {
        bool freshDailyQuests = false;
        if (DATA_GAMESAVE["dailyQuestRandomTime"].ToLong() == 0)
        {
            freshDailyQuests = true;
        }
        // Stamped with today's ticks here; the tutorial branch overwrites it with a time ten years
        // later.
        DATA_GAMESAVE["dailyQuestRandomTime"] = FirebaseMP.Today.Ticks;

        dailyQuestsData = new JsonData();
        // dailyQuestsData and the save hold the same JsonData object, so every edit below lands in
        // the save too.
        DATA_GAMESAVE["dailyQuests"] = dailyQuestsData;
        JsonData confNodes = CONFIG_DailyQuest["quests"];
        int[] selectedIndexes = null;
        if (freshDailyQuests)
        {
            DATA_GAMESAVE["dailyQuestRandomTime"] = FirebaseMP.Today.AddYears(10).Ticks;
            confNodes = CONFIG_DailyQuest["specialQuests"];
            // The tutorial key is turned into an index so both branches feed the same index-based
            // loop.
            selectedIndexes = new int[] { confNodes.GetIndexByKey("tutorialQuest1") };
        }
        else
        {
            // Indexes into quests come from Utils.GetRandomIndexes, asked for numQuestsPerDay of
            // them.
            selectedIndexes = Utils.GetRandomIndexes(confNodes.Count, CONFIG_DailyQuest["numQuestsPerDay"].ToInt());
        }
        for (int i = 0; i < selectedIndexes.Length; i++)
        {
            int selected = selectedIndexes[i];
            string key = confNodes.GetKeyByIndex(selected);
            JsonData confNode = confNodes[selected];
            JsonData newNode = new JsonData();
            // The node is stored under its config key before it is filled; if the same index were
            // selected twice, the later node would replace the earlier one.
            dailyQuestsData[key] = newNode;

            newNode["id"] = key;
            newNode["isUnlocked"] = false;
            newNode["isRevealed"] = true;
            newNode["isClaimed"] = false;
            newNode["progress"] = 0;
            newNode["timesDone"] = 0;
            
            // instantRefresh is copied only when the config entry defines it; other quests lack
            // the key.
            if (confNode.ContainsKey("instantRefresh"))
            {
                dailyQuestsData[key]["instantRefresh"] = confNode["instantRefresh"].ToBool();
            }
            
            newNode["label"] = confNode["label"].ToString();
            newNode["vars"] = new JsonData();

            for (int j = 0; j < confNode["vars"].Count; j++)
            {
                // Check if vars value is array, pick one value from array
                if (confNode["vars"][j].IsArray)
                {
                    // The first element decides the array's type. A string array yields one
                    // element chosen uniformly (the int Random.Range excludes its upper bound).
                    // Any other array is passed to Utils.Random2_JsonIntArray.
                    if (confNode["vars"][j][0].IsString)
                    {
                        // It's array of Strings, pick any
                        newNode["vars"][confNode["vars"].GetKeyByIndex(j)] = confNode["vars"][j][UnityEngine.Random.Range(0, confNode["vars"][j].Count)].ToString();
                    }
                    else
                    {
                        // It's array of Ints, randomize value based on first and second
                        newNode["vars"][confNode["vars"].GetKeyByIndex(j)] = Utils.Random2_JsonIntArray(confNode["vars"][j]);
                    }
                }
                else
                {
                    // Just string
                    newNode["vars"][confNode["vars"].GetKeyByIndex(j)] = confNode["vars"][j];
                }
            }

            // Each {name} placeholder in the config text is replaced by the chosen var. Names
            // containing Hero resolve to CONFIG_CHARACTERS names, and useId or gainId resolve to
            // currency display names or inventory item names. Anything else is inserted verbatim.
            string val = confNode["value"].ToString();
            for (int j = 0; j < newNode["vars"].Count; j++)
            {
                string v1 = newNode["vars"].GetKeyByIndex(j);
                string v2 = newNode["vars"][j].ToString();
                if (val.Contains("{" + v1 + "}"))
                {
                    string res = v2;
                    if (v1.Contains("Hero"))
                    {
                        res = CONFIG_CHARACTERS[v2]["name"].ToString();
                    }
                    else if (v1.In(new string[] { "useId", "gainId" }))
                    {
                        if (currencyTypes.Contains(v2))
                        {
                            res = currencyTypeNames[currencyTypes.IndexOf(v2)];
                        }
                        else
                        {
                            res = mergedInventoryConfig[v2]["name"].ToString();
                        }
                    }
                    val = val.Replace("{" + v1 + "}", res);
                }
            }

            // Order matters: "1 time(s)" is singularised before the generic "(s)" rule runs, so
            // times 1 reads "1 time" and times 4 reads "4 times".
            val = val.Replace("1 time(s)", "1 time").Replace("1 match(es)", "1 match").Replace("(s)", "s").Replace("(es)", "es");
            // Ensures the finished text ends with a period.
            if (val[val.Length - 1] != '.')
            {
                val += ".";
            }
            newNode["value"] = val;

            newNode["rewards"] = new JsonData();
            // dif scales rewards by dif + 1: no dif var gives 1, and dif 0.5 gives 1.5, so a
            // rolled 40 becomes RoundToInt(60) = 60.
            float dif = newNode["vars"].ContainsKey("dif") ? newNode["vars"]["dif"].ToFloat() + 1f : 1f;
            // Quests with their own rewards map roll every listed reward. Others draw
            // numQuestRewards random entries from the shared questRewards pool.
            if (confNode.ContainsKey("rewards"))
            {
                for (int j = 0; j < confNode["rewards"].Count; j++)
                {
                    int reward = Utils.Random2_JsonIntArray(confNode["rewards"][j]);
                    newNode["rewards"][confNode["rewards"].GetKeyByIndex(j)] = Mathf.RoundToInt(reward * dif);
                }
            }
            else
            {
                int numRewards = Utils.Random2_JsonIntArray(CONFIG_DailyQuest["numQuestRewards"]);
                int[] rewardIndexes = Utils.GetRandomIndexes(CONFIG_DailyQuest["questRewards"].Count, numRewards);
                foreach (int j in rewardIndexes)
                {
                    string rewardKey = CONFIG_DailyQuest["questRewards"].GetKeyByIndex(j);
                    int reward = Utils.Random2_JsonIntArray(CONFIG_DailyQuest["questRewards"][j]);
                    newNode["rewards"][rewardKey] = Mathf.RoundToInt(reward * dif);
                }
            }
        }

        // The bonus quest exists only on normal days, never in the tutorial set.
        if (!freshDailyQuests)
        {
            JsonData bonusRewards = new JsonData();
            // The bonus rewards are rolled from bonusRewards without the dif multiplier.
            int rewsCount = Utils.Random2_JsonIntArray(CONFIG_DailyQuest["numBonusRewards"]);
            int[] rewsIndexes = Utils.GetRandomIndexes(CONFIG_DailyQuest["bonusRewards"].Count, rewsCount);
            foreach (int j in rewsIndexes)
            {
                string rewKey = CONFIG_DailyQuest["bonusRewards"].GetKeyByIndex(j);
                int reward = Utils.Random2_JsonIntArray(CONFIG_DailyQuest["bonusRewards"][j]);
                bonusRewards[rewKey] = Mathf.RoundToInt(reward);
            }

            JsonData bonusQuest = new JsonData();
            dailyQuestsData["bonus"] = bonusQuest;
            bonusQuest["label"] = "Bonus";
            bonusQuest["rewards"] = bonusRewards;
            bonusQuest["value"] = "Complete all other quests to get this bonus reward.";
            bonusQuest["vars"] = new JsonData();
            // Count - 1 leaves out the bonus entry added just above, so three ordinary quests give
            // times 3.
            bonusQuest["vars"]["times"] = dailyQuestsData.Count - 1;
            bonusQuest["vars"]["questsDone"] = dailyQuestsData.Count - 1;
            
            bonusQuest["id"] = "bonus";
            bonusQuest["isUnlocked"] = false;
            bonusQuest["isRevealed"] = true;
            bonusQuest["isClaimed"] = false;
            bonusQuest["progress"] = 0;
            bonusQuest["timesDone"] = 0;
        }

        // Set on every call, tutorial or normal.
        DATA_GAMESAVE["freshDailyQuests"] = true;
    }
    #endregion QUESTS_ACHIEVEMENTS_DEF

    #region CHECKS_HELPERS
    public static bool IsHeroId(string itemId)
    {
        // True only when the id is listed in baseHeroIds.
        return itemId.In(baseHeroIds);
    }

    /// <summary>
    /// Replaces any earlier galaxyMatchBuff with the single entry buffId to amount. Null or empty
    /// input leaves the previous buff in place.
    /// </summary>
    public static void SetGalaxyStageBuff(JsonData buffData)
    {
        if (buffData == null || buffData.Count == 0)
        {
            return;
        }

        DATA_GAMESAVE["galaxyMatchBuff"] = new JsonData();
        // Cast to double because JsonData takes doubles, not floats, by implicit conversion.
        DATA_GAMESAVE["galaxyMatchBuff"][buffData["buffId"].ToString()] = (double)buffData["amount"].ToFloat();
    }
    #endregion CHECKS_HELPERS

    #region REWARDS_HELPERS
    /// <summary>
    /// Expects inputData to hold a numRewards range and a rewards map of key to range. It rolls how
    /// many rewards to give, picks that many keys by index, then rolls each amount from its own
    /// range.
    /// </summary>
    public static JsonData RandomizeRewards(JsonData inputData)
    {
        JsonData result = new JsonData();
        int numRewards = Utils.Random2_JsonIntArray(inputData["numRewards"]);
        int[] rewardIndexes = Utils.GetRandomIndexes(inputData["rewards"].Count, numRewards);
        for (int i = 0; i < numRewards; i++)
        {
            string rewardKey = inputData["rewards"].GetKeyByIndex(rewardIndexes[i]);
            // The amount is read by key, which gives the same entry as the picked index.
            result[rewardKey] = Utils.Random2_JsonIntArray(inputData["rewards"][rewardKey]);
        }
        return result;
    }
    #endregion REWARDS_HELPERS

    #region VIDEO_REWARD
    /// <summary>
    /// Reads the reward table for the next video gift stage: videoGiftStage + 1 clamped to 1 to 5,
    /// used as a string key. Stage 0 reads "1", and stage 7 reads "5", so the fifth table repeats
    /// from stage 4 on.
    /// </summary>
    public static JsonData GetVideoReward()
    {
        JsonData result = new JsonData();
        string key = "" + Mathf.Clamp(DATA_GAMESAVE["videoGiftStage"].ToInt() + 1, 1, 5);
        for (int j = 0; j < CONFIG_VideoGift["stage"][key].Count; j++)
        {
            string rewardKey = CONFIG_VideoGift["stage"][key].GetKeyByIndex(j);
            result[rewardKey] = CONFIG_VideoGift["stage"][key][j].ToInt();
        }
        return result;
    }
    #endregion VIDEO_REWARD

    #region ITEM_HELPERS
    /// <summary>
    /// Adds each key and amount pair to the inventory, rounding the amount, then saves once after
    /// the loop rather than per item.
    /// </summary>
    public static void AddItemsToInventory(JsonData itemsData, ItemSource fromSource = ItemSource.NONE)
    {
        for (int i = 0; i < itemsData.Count; i++)
        {
            string key = itemsData.GetKeyByIndex(i);
            AddItemToInventory(key, Mathf.RoundToInt(itemsData[i].ToFloat()), null, false, fromSource);
        }
        SaveGame();
    }
    #endregion ITEM_HELPERS

    #region MULTIKEY_HELPER
    /// <summary>
    /// Copies a JSON object of id to count into a Dictionary, converting each value with ToInt.
    /// </summary>
    public static Dictionary<string, int> JsonItemListToDict(JsonData jData)
    {
        Dictionary<string, int> result = new Dictionary<string, int>();
        for (int i = 0; i < jData.Count; i++)
        {
            result.Add(jData.GetKeyByIndex(i), jData[i].ToInt());
        }
        return result;
    }
    #endregion MULTIKEY_HELPER

    #region UPGRADE_HELPER
    /// <summary>
    /// True when some upgrading entry still has stats pending and belongs to heroId. A null or
    /// empty heroId matches any hero, so it then reports whether any upgrade is running.
    /// </summary>
    public static bool IsUpgradingHero(string heroId)
    {
        bool result = false;
        if (upgradingList != null && upgradingList.Count > 0)
        {
            for (int i = 0; i < upgradingList.Count; i++)
            {
                if (upgradingList[i].stats.Count > 0)
                {
                    if (string.IsNullOrEmpty(heroId) || upgradingList[i].heroId == heroId)
                    {
                        result = true;
                        break;
                    }
                }
            }
        }
        return result;
    }
    #endregion UPGRADE_HELPER

    #region COMPENSATE
    /// <summary>
    /// Runs Compensate unless both markers already exist. The justCompensated flag is then
    /// consumed, so the restore popup shows at most once. The flag is removed even when no
    /// GUIManager2 instance exists.
    /// </summary>
    public static void TryCompensate()
    {
        if (!DATA_GAMESAVE.ContainsKey(compensateId) || !DATA_GAMESAVE.ContainsKey(compensateHeroId))
        {
            instance.Compensate();

            // Only show message when just restored
            if (DATA_GAMESAVE.ContainsKey("justCompensated"))
            {
                DATA_GAMESAVE.Remove("justCompensated");
                if (GUIManager2.instance != null)
                {
                    PopUpWarning.instance.Show("RESTORED", "Congratulations! Your resources and heroes have been restored.", 0.3f, true, null);
                }
            }
        }
    }

    /// <summary>
    /// Merges values from the older save under GameSave into DATA_GAMESAVE in two parts, each
    /// guarded by its own marker: heroes with compensateHeroId and resources with compensateId. The
    /// older save is loaded lazily, at most once, and shared by both parts.
    /// </summary>
    public void Compensate()
    {
        bool compensated = false;
        JsonData oldData = null;

        // Compensate heroes and stats
        if (!DATA_GAMESAVE.ContainsKey(compensateHeroId) && IsPlayerPrefsHasKey("GameSave", true))
        {
            if (oldData == null)
            {
                oldData = LoadData("GameSave", true);
            }

            // Compensate when there are more than 1 heros
            int unlockedHeroes = 0;
            // compensateHeroId is written only when more than one hero was merged. With zero or
            // one hero, the hero pass runs again on each later TryCompensate.
            for (int i = 0; i < oldData["bosses"].Count; i++)
            {
                string key = oldData["bosses"].GetKeyByIndex(i);
                // Only heroes unlocked in the old save and present in the current bosses map are
                // merged. Exp keeps the larger of the old and current values.
                if (oldData["bosses"][key]["unlocked"].ToBool() && DATA_GAMESAVE["bosses"].ContainsKey(key))
                {
                    Debug.Log("-------- Compensate hero " + key);
                    unlockedHeroes++;

                    DATA_GAMESAVE["bosses"][key]["unlocked"] = true;

                    if (oldData["bosses"][key]["exp"].ToFloat() > DATA_GAMESAVE["bosses"][key]["exp"].ToFloat())
                    {
                        DATA_GAMESAVE["bosses"][key]["exp"] = (double)oldData["bosses"][key]["exp"].ToFloat();
                    }
                    for (int j = 0; j < oldData["bosses"][key]["upgrades"].Count; j++)
                    {
                        // Per-slot maximum: old upgrades [3,1] and current [2,2] become [3,2].
                        if (oldData["bosses"][key]["upgrades"][j].ToInt() > DATA_GAMESAVE["bosses"][key]["upgrades"][j].ToInt())
                        {
                            DATA_GAMESAVE["bosses"][key]["upgrades"][j] = oldData["bosses"][key]["upgrades"][j].ToInt();
                        }
                    }

                    // Hero-specific achievements
                    UpdateAchievement(Achievement.achievementClassCollect, CONFIG_CHARACTERS[key]["type"].ToInt());
                }
            }

            // Check if compensated
            if (unlockedHeroes > 1)
            {
                // Update 'all' or 'classes' specific achievements
                UpdateAchievement(Achievement.achievementCommander, -1);
                UpdateAchievement(Achievement.achievementClassCollectAll, -1);
                UpdateAchievement(Achievement.achievementUpgradeHeroEntry, -1);
                UpdateAchievement(Achievement.achievementUpgradeHeroAdvanced, -1);
                UpdateAchievement(Achievement.achievementUpgradeHeroExpert, -1);
                UpdateAchievement(Achievement.achievementLevelUp, -1);
                UpdateAchievement(Achievement.achievementLevelUpExpert, -1);

                // Add veteran title
                if (!DATA_GAMESAVE["titles"].ContainsKey("Veteran"))
                {
                    DATA_GAMESAVE["titles"].Add("Veteran");
                }

                // Check for compensation id
                DATA_GAMESAVE[compensateHeroId] = true;
            }
        }

        // Compensate gold
        if (!DATA_GAMESAVE.ContainsKey(compensateId) && IsPlayerPrefsHasKey("GameSave", true))
        {
            if (oldData == null)
            {
                oldData = LoadData("GameSave", true);
            }
            // Resources are added, not maxed: old gold 500 plus current 200 stores 700. The marker
            // written at the end keeps this addition to one run.
            DATA_GAMESAVE["gold"] = Mathf.RoundToInt(oldData["gold"].ToFloat() + DATA_GAMESAVE["gold"].ToFloat());
            UpdateAchievement(Achievement.achievementGoldMiner, -1);
            compensated = true;

            // Diamond
            DATA_GAMESAVE["diamond"] = Mathf.RoundToInt(oldData["diamond"].ToFloat() + DATA_GAMESAVE["diamond"].ToFloat());

            // Reputation
            DATA_GAMESAVE["rep"] = Mathf.RoundToInt(oldData["rep"].ToFloat() + DATA_GAMESAVE["rep"].ToFloat());

            // Account level progress
            DATA_GAMESAVE["accountExp"] = Mathf.RoundToInt(oldData["accountExp"].ToFloat() + DATA_GAMESAVE["accountExp"].ToFloat());
        }

        // Check if any
        if (compensated)
        {
            // Set only when the resource part ran, so the popup in TryCompensate follows that
            // part.
            DATA_GAMESAVE["justCompensated"] = true;
            Debug.Log("COMPENSATE gold " + GoldGained + " diamond " + DATA_GAMESAVE["diamond"].ToFloat() + " rep " + DATA_GAMESAVE["rep"].ToFloat());
            if (!DATA_GAMESAVE["titles"].ContainsKey("Veteran"))
            {
                DATA_GAMESAVE["titles"].Add("Veteran");
            }
            // The report carries the merged gold total as an integer string.
            AnalyticManager.Instance.ReportEvent("Compensated", ((int)DATA_GAMESAVE["gold"].ToFloat()).ToString());

            if (GUIManager2.instance != null)
            {
                GUIManager2.instance.topBar.RefreshResource(0);
            }
        }

        // Update new id last
        DATA_GAMESAVE[compensateId] = true;
        // compensateId is written even when no old save exists, so the resource merge can run at
        // most once per save. SaveGame then persists both merges and the markers.
        SaveGame();
    }
    #endregion COMPENSATE

    #region UPGRAD_HELPER
    public static int GetUpgradeGold(int level)
    {
        // Gold price for a level, computed by Utils.GetUpgradeGold from upgradePriceBase and
        // upgradePriceRate.
        return Utils.GetUpgradeGold(level, upgradePriceBase, upgradePriceRate);
    }

    public static int GetUpgradeRep(int level)
    {
        // Reputation price derived from the gold price: gold 250 with upgradeRepPerGold 0.4 gives
        // 100.
        return Mathf.RoundToInt(GetUpgradeGold(level) * upgradeRepPerGold);
    }
    #endregion UPGRAD_HELPER

    #region SPRITE_HELPERS
    /// <summary>
    /// Caches every sprite under a Resources path the first time it is asked for and returns one by
    /// index. Empty loads are cached too, so that path is not queried again.
    /// </summary>
    public static Sprite GetMultiSprite(string path, int index = 0)
    {
        if (multiSpritePool == null)
        {
            multiSpritePool = new Dictionary<string, Sprite[]>();
        }

        if (!multiSpritePool.ContainsKey(path))
        {
            Sprite[] sprites = Resources.LoadAll<Sprite>(path);
            multiSpritePool.Add(path, sprites);
        }

        return multiSpritePool[path][index];
    }

    public static Sprite GetHeroSprite(string heroId, HeroSprite type)
    {
        // The HeroSprite value is used directly as the index into that hero's sprite array.
        return GetMultiSprite("Prefabs/GUI2/HeroFull/" + heroId, (int)type);
    }
    #endregion SPRITE_HELPERS

    #region HELPERS
    public static float ApplyResistOnSpell(float resist, float spell)
    {
        // (1 + spell) * (1 - resist): spell 0.2 and resist 0.25 give 1.2 * 0.75 = 0.9.
        return (1 + spell) * (1 - resist);
    }

    /// <summary>
    /// Creates the activeBoosters array on first use and adds boosterId once; duplicate ids are
    /// ignored.
    /// </summary>
    public static void UseBooster(string boosterId)
    {
        if (!DATA_GAMESAVE.ContainsKey("activeBoosters"))
        {
            DATA_GAMESAVE["activeBoosters"] = JsonMapper.ToObject("[]");
        }
        if (!DATA_GAMESAVE["activeBoosters"].ContainsString(boosterId))
        {
            DATA_GAMESAVE["activeBoosters"].Add(boosterId);
        }
    }

    /// <summary>
    /// Returns null, not an empty array, when no booster has been recorded.
    /// </summary>
    public static string[] GetActiveBoosters()
    {
        string[] result = null;
        if (DATA_GAMESAVE.ContainsKey("activeBoosters"))
        {
            result = DATA_GAMESAVE["activeBoosters"].ToArrayString();
        }
        return result;
    }

    /// <summary>
    /// Drops the whole activeBoosters list; the next UseBooster recreates it.
    /// </summary>
    public static void RemoveBoosters()
    {
        if (DATA_GAMESAVE.ContainsKey("activeBoosters"))
        {
            DATA_GAMESAVE.Remove("activeBoosters");
        }
    }

    /// <summary>
    /// Picks from all base heroes, or from a copy with the excluded ids removed. The copy keeps
    /// baseHeroIds intact, and ids not in the list are ignored.
    /// </summary>
    public static string GetRandomHeroId(params string[] excludeId)
    {
        string result = null;
        if (excludeId.Length == 0)
        {
            result = baseHeroIds.GetRandomELement();
        }
        else
        {
            List<string> heroList = new List<string>(ConfigManager.baseHeroIds);
            for (int i = 0; i < excludeId.Length; i++)
            {
                heroList.Remove(excludeId[i]);
            }
            result = heroList.ToArray().GetRandomELement();
        }
        return result;
    }

    /// <summary>
    /// Adds click sounds to buttons, toggles and pointer-down triggers anywhere under targetParent,
    /// inactive children included. UnityEvent listeners stack, so a second call on the same
    /// hierarchy adds second listeners.
    /// </summary>
    public static void AttachUIAudio(GameObject targetParent)
    {
        // Buttons
        Button[] buttons = targetParent.GetComponentsInChildren<Button>(true);
        for (int i = 0; i < buttons.Length; i++)
        {
            buttons[i].onClick.AddListener(AudioManager.instance.OnButtonClick);
        }

        // Toggles
        Toggle[] toggles = targetParent.GetComponentsInChildren<Toggle>(true);
        for (int i = 0; i < toggles.Length; i++)
        {
            toggles[i].onValueChanged.AddListener(AudioManager.instance.OnToggleClick);
        }

        // Tiles that has triggers
        EventTrigger[] eventTriggers = targetParent.GetComponentsInChildren<EventTrigger>(true);
        for (int i = 0; i < eventTriggers.Length; i++)
        {
            for (int j = 0; j < eventTriggers[i].triggers.Count; j++)
            {
                // Only the first PointerDown entry of each trigger gets the sound. Triggers tagged
                // IgnoreAudio get none.
                if (eventTriggers[i].triggers[j].eventID == EventTriggerType.PointerDown && eventTriggers[i].tag != "IgnoreAudio")
                {
                    eventTriggers[i].triggers[j].callback.AddListener(AudioManager.instance.OnButtonDown);
                    break;
                }
            }
        }
    }
    #endregion HELPERS

    #region GALAXY
    /// <summary>
    /// Resolves the saved current star and planet ids to indexes and records the win. If either id
    /// is empty, nothing happens.
    /// </summary>
    public static void SetWinCurrentNode()
    {
        string currentStarSystem = DATA_GAMESAVE["currentStarSystem"].ToString();
        string currentPlanet = DATA_GAMESAVE["currentPlanet"].ToString();
       
        if (!string.IsNullOrEmpty(currentStarSystem) && !string.IsNullOrEmpty(currentPlanet))
        {
            // SaveCurrentNode takes indexes and maps them back to ids itself.
            SaveCurrentNode(GetStarIndexById(currentStarSystem), GetPlanetIndexById(currentStarSystem, currentPlanet));
        }
    }

    public static string GetStarIdByIndex(int starIndex)
    {
        return CONFIG_GALAXY.GetKeyByIndex(starIndex);
    }

    public static string GetPlanetIdByIndex(int starIndex, int planetIndex)
    {
        return CONFIG_GALAXY[starIndex]["planets"].GetKeyByIndex(planetIndex);
    }

    public static int GetStarIndexById(string starId)
    {
        return CONFIG_GALAXY.GetIndexByKey(starId);
    }

    public static int GetPlanetIndexById(string starId, string planetId)
    {
        return CONFIG_GALAXY[starId]["planets"].GetIndexByKey(planetId);
    }

    /// <summary>
    /// Does nothing unless currentNodeDefeated is set. It records the path link, current and ever
    /// defeated enemies, and the new player location. A Boss win also archives the run, marks
    /// conquest and unlocks the next planet.
    /// </summary>
    public static void SaveCurrentNode(int starIndex, int planetIndex)
    {
        string starId = GetStarIdByIndex(starIndex);
        string planetId = GetPlanetIdByIndex(starIndex, planetIndex);

        // When EnemyNode won
        if (DATA_GAMESAVE["currentNodeDefeated"].ToBool())
        {
            // Add to current position to path map in this planet
            if (!DATA_GAMESAVE["galaxy"][starId]["planets"][planetId]["currentPath"].ContainsString(DATA_GAMESAVE["playerLocation"].ToString() + ":" + DATA_GAMESAVE["currentNodeId"].ToString()))
            {
                DATA_GAMESAVE["galaxy"][starId]["planets"][planetId]["currentPath"].Add(DATA_GAMESAVE["playerLocation"].ToString() + ":" + DATA_GAMESAVE["currentNodeId"].ToString());
            }

            // Add to current defeated enemies list in this planet
            if (!DATA_GAMESAVE["galaxy"][starId]["planets"][planetId]["currentDefeatedEnemies"].ContainsString(DATA_GAMESAVE["currentNodeId"].ToString()))
            {
                DATA_GAMESAVE["galaxy"][starId]["planets"][planetId]["currentDefeatedEnemies"].Add(DATA_GAMESAVE["currentNodeId"].ToString());
            }

            // Add to the enemies ever defeated in this planet
            if (!DATA_GAMESAVE["galaxy"][starId]["planets"][planetId].ContainsKey("everDefeatedEnemies"))
            {
                DATA_GAMESAVE["galaxy"][starId]["planets"][planetId]["everDefeatedEnemies"] = JsonMapper.ToObject("[]");
            }
            if (!DATA_GAMESAVE["galaxy"][starId]["planets"][planetId]["everDefeatedEnemies"].ContainsString(DATA_GAMESAVE["currentNodeId"].ToString()))
            {
                DATA_GAMESAVE["galaxy"][starId]["planets"][planetId]["everDefeatedEnemies"].Add(DATA_GAMESAVE["currentNodeId"].ToString());
            }

            // Moving the player comes after all link bookkeeping, which reads the old location.
            DATA_GAMESAVE["playerLocation"] = (DATA_GAMESAVE["currentNodeId"].ToString());

            if (DATA_GAMESAVE["currentNodeId"].ToString() == "Boss")
            {
                // Counts boss kills on this planet with AddOrSetInt and 1.
                DATA_GAMESAVE["galaxy"][starId]["planets"][planetId].AddOrSetInt("bossKills", 1);

                // The current path and defeated lists are copied without duplicates into the
                // planet's lasting pastLinks and defeatedEnemies.
                string[] currentPath = DATA_GAMESAVE["galaxy"][starId]["planets"][planetId]["currentPath"].ToArrayString();
                for (int i = 0; i < currentPath.Length; i++)
                {
                    if (!DATA_GAMESAVE["galaxy"][starId]["planets"][planetId]["pastLinks"].ContainsString(currentPath[i]))
                    {
                        DATA_GAMESAVE["galaxy"][starId]["planets"][planetId]["pastLinks"].Add(currentPath[i]);
                    }
                }

                string[] currentDefeated = DATA_GAMESAVE["galaxy"][starId]["planets"][planetId]["currentDefeatedEnemies"].ToArrayString();
                for (int i = 0; i < currentDefeated.Length; i++)
                {
                    if (!DATA_GAMESAVE["galaxy"][starId]["planets"][planetId]["defeatedEnemies"].ContainsString(currentDefeated[i]))
                    {
                        DATA_GAMESAVE["galaxy"][starId]["planets"][planetId]["defeatedEnemies"].Add(currentDefeated[i]);
                    }
                }

                // A planet is conquered once its lasting defeated list is as long as its enemies
                // list. justCompletedPlanet is set only on the first conquest.
                if (DATA_GAMESAVE["galaxy"][starId]["planets"][planetId]["defeatedEnemies"].Count == DATA_GAMESAVE["galaxy"][starId]["planets"][planetId]["enemies"].Count)
                {
                    if (!DATA_GAMESAVE["galaxy"][starId]["planets"][planetId]["isConquered"].ToBool())
                    {
                        DATA_GAMESAVE["justCompletedPlanet"] = planetId;
                    }
                    DATA_GAMESAVE["galaxy"][starId]["planets"][planetId]["isConquered"] = true;
                }

                // Unlock next planet (if not last)
                if (planetIndex != 0)
                {
                    // Planets progress toward lower config indexes: beating the boss at index 2
                    // unlocks index 1. At index 0, the next star opens at its highest-index
                    // planet.
                    string nextPlanetId = CONFIG_GALAXY[starIndex]["planets"].GetKeyByIndex(planetIndex - 1);
                    DATA_GAMESAVE["galaxy"][starId]["planets"][nextPlanetId]["isUnlocked"] = true;
                    DATA_GAMESAVE["justUnlockedPlanet"] = nextPlanetId;
                }
                // The star boss opens the next star system (if not last) at its first planet
                else if (starIndex + 1 < CONFIG_GALAXY.Count)
                {
                    string nextStarId = CONFIG_GALAXY.GetKeyByIndex(starIndex + 1);
                    string nextPlanetId = CONFIG_GALAXY[starIndex + 1]["planets"].GetKeyByIndex(CONFIG_GALAXY[starIndex + 1]["planets"].Count - 1);
                    DATA_GAMESAVE["galaxy"][nextStarId]["isUnlocked"] = true;
                    DATA_GAMESAVE["galaxy"][nextStarId]["planets"][nextPlanetId]["isUnlocked"] = true;
                    DATA_GAMESAVE["justUnlockedPlanet"] = nextPlanetId;
                }

                // Called only after a boss win, once all unlocks above are written.
                LeaveCurrentPlanet();
            }

            // Cleared so a repeated call does not record the same win twice.
            DATA_GAMESAVE["currentNodeDefeated"] = false;
        }
    }
    #endregion GALAXY

    #region Achievements
    /// <summary>
    /// Builds achievement records once; if the save already has achievements, it returns without
    /// touching achievementsData. Each config entry yields clones records with ids key plus level,
    /// such as X0, X1 and X2 for clones 3.
    /// </summary>
    public static void BuildAchievements()
    {
        if (DATA_GAMESAVE.ContainsKey("achievements"))
        {
            return;
        }

        achievementsData = new JsonData();
        DATA_GAMESAVE["achievements"] = achievementsData;
        for (int i = 0; i < CONFIG_ACHIEVEMENTS.Count; i++)
        {
            string key = CONFIG_ACHIEVEMENTS.GetKeyByIndex(i);
            JsonData confNode = CONFIG_ACHIEVEMENTS[i];

            int clones = 1;
            if (confNode.ContainsKey("clones"))
            {
                clones = confNode["clones"].ToInt();
            }
            for (int j = 0; j < clones; j++)
            {
                JsonData achieveData = new JsonData();
                string achieveId = key + j;
                achievementsData[achieveId] = achieveData;

                achieveData["id"] = achieveId;
                achieveData["configId"] = key;
                achieveData["isUnlocked"] = false;
                achieveData["isRevealed"] = true;
                achieveData["isClaimed"] = false;
                achieveData["progress"] = 0;
                achieveData["timesDone"] = 0;
                achieveData["level"] = j;

                // Level 0 takes the config requires. In an ordered entry each later level requires
                // the previous one, so X2 requires X1.
                bool isOrdered = confNode.ContainsKey("ordered") && confNode["ordered"].ToBool();
                if (j == 0)
                {
                    if (confNode.ContainsKey("requires"))
                    {
                        achieveData["requires"] = confNode["requires"];
                    }
                }
                else if (j > 0 && isOrdered)
                {
                    achieveData["requires"] = (key + (j - 1));
                }

                if (confNode["label"].IsString)
                {
                    // A string label gets a Roman level suffix when ordered, such as "Label II"
                    // for level 1. An array label takes element j.
                    achieveData["label"] = confNode["label"].ToString() + (isOrdered ? " " + (j + 1).ToRoman() : string.Empty);
                }
                else if (confNode["label"].IsArray)
                {
                    achieveData["label"] = confNode["label"][j].ToString();
                }

                achieveData["vars"] = new JsonData();
                if (confNode.ContainsKey("vars"))
                {
                    for (int j2 = 0; j2 < confNode["vars"].Count; j2++)
                    {
                        string subKey = confNode["vars"].GetKeyByIndex(j2);
                        // An array var takes the element for this level. "all" on a var whose name
                        // contains Hero takes baseHeroIds[j]; on any other name it leaves the var
                        // unset. Other values are copied whole.
                        if (confNode["vars"][j2].IsArray)
                        {
                            // Per level definition
                            achieveData["vars"][subKey] = confNode["vars"][subKey][j];
                        }
                        else if (confNode["vars"][subKey].IsString && confNode["vars"][subKey].ToString() == "all")
                        {
                            // Should auto define for each level
                            if (subKey.Contains("Hero"))
                            {
                                achieveData["vars"][subKey] = baseHeroIds[j];
                            }
                        }
                        else
                        {
                            // Single definition
                            achieveData["vars"][subKey] = confNode["vars"][subKey];
                        }
                    }
                }
                // Achievements without a times var need one completion.
                if (!achieveData["vars"].ContainsKey("times"))
                {
                    achieveData["vars"]["times"] = 1;
                }

                string val = confNode["value"].ToString();
                // Placeholder replacement and the final period happen only when the text contains
                // a brace.
                if (val.Contains("{"))
                {
                    for (int v = 0; v < achieveData["vars"].Count; v++)
                    {
                        string v1 = achieveData["vars"].GetKeyByIndex(v);
                        string v2 = achieveData["vars"][v].ToString();
                        if (val.Contains("{" + v1 + "}"))
                        {
                            string res = v2;
                            if (v1.Contains("Hero"))
                            {
                                res = CONFIG_CHARACTERS[v2]["name"].ToString();
                            }
                            else if (v1 == "heroGroup")
                            {
                                // heroGroup holds ids split by '|'; "a|b" becomes "NameA and
                                // NameB".
                                string[] split = v2.Split('|');
                                res = string.Empty;
                                for (int i2 = 0; i2 < split.Length; i2++)
                                {
                                    res += (i2 > 0 ? " and " : string.Empty) + CONFIG_CHARACTERS[split[i2]]["name"].ToString();
                                }
                            }
                            else if (v1.In(new string[] { "useId", "gainId" }))
                            {
                                if (currencyTypes.Contains(v2))
                                {
                                    res = currencyTypeNames[currencyTypes.IndexOf(v2)];
                                }
                                else
                                {
                                    res = mergedInventoryConfig[v2]["name"].ToString();
                                }
                            }
                            val = val.Replace("{" + v1 + "}", res);
                        }
                    }

                    // Singular forms are replaced before the generic plural rules, as in daily
                    // quests, with more nouns covered.
                    val = val.Replace("1 time(s)", "1 time").Replace("1 match(es)", "1 match").Replace("1 round(s)", "1 round").Replace("1 emblem(s)", "1 emblem").Replace("1 hero(es)", "1 hero").Replace("(s)", "s").Replace("(es)", "es");
                    if (val[val.Length - 1] != '.')
                    {
                        val += ".";
                    }
                }
                achieveData["value"] = val;

                JsonData curRewards = new JsonData();
                achieveData["rewards"] = curRewards;
                // An array-valued reward gives this level's element; a single value is shared by
                // every level.
                for (int r = 0; r < confNode["rewards"].Count; r++)
                {
                    JsonData lvRewards = confNode["rewards"];
                    string rewardId = lvRewards.GetKeyByIndex(r);
                    if (lvRewards[r].IsArray)
                    {
                        curRewards[rewardId] = lvRewards[r][j];
                    }
                    else
                    {
                        curRewards[rewardId] = lvRewards[r];
                    }
                }
            }
        }
        // Logs the whole built tree as formatted JSON.
        Debug.Log("BUILT ACHIEVEMENTS: \n" + achievementsData.ToFormatedJson());
    }
    #endregion Achievements
}
