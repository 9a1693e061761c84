/*
 * Computes the stat bonus rates that emblems, active consumable boosters and stage buffs add to a
 * hero, read from the game config and save data. Each class builds a dictionary keyed by
 * HeroStatId when it is created, and GetAddedValue reads from it. The static GetPlayerStats
 * helpers build an instance from the save data or the active boosters, and return null when there
 * is nothing to apply.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using LitJson;
using Random = UnityEngine.Random;

public class EmblemStats
{
    public string emblemId;
    public int emblemLevel;

    /// <summary>
    /// Holds an entry for every HeroStatId, so indexing with any defined value never misses.
    /// </summary>
    public Dictionary<HeroStatId, float> rates;

    public EmblemStats(string emblemId, int emblemLevel)
    {
        this.emblemId = emblemId;
        this.emblemLevel = emblemLevel;
        CalcRates();
    }

    /// <summary>
    /// Converts the percentages in the config into fractions: a config stat of 25 becomes 0.25, and
    /// stats that are not listed become 0.
    /// </summary>
    public void CalcRates()
    {
        rates = new Dictionary<HeroStatId, float>();

        Array values = Enum.GetValues(typeof(HeroStatId));

        var designStats = ConfigManager.CONFIG_Equips["emblem"][emblemId]["stats"];

        foreach (HeroStatId v in values)
        {
            string name = v.ToString();
            rates.Add(v, designStats.ContainsKey(name) ? designStats[name].ToFloat() * .01f : 0);
        }
    }

    /// <summary>
    /// Returns the bonus amount and not the new total. For example, a rate of 0.25 and an original
    /// value of 200 give 50.
    /// </summary>
    public float GetAddedValue(HeroStatId statId, float oriValue)
    {
        return rates[statId] * oriValue;
    }

    /// <summary>
    /// 获取玩家设定的英雄徽章属性加成
    /// </summary>
    /// <param name="heroId"></param>
    /// <returns>null for no stats</returns>
    public static EmblemStats GetPlayerStats(string heroId)
    {
        // Reads the emblem assigned to this hero in the save. Its level then comes from the save's
        // equipped emblems entry.
        if (ConfigManager.DATA_GAMESAVE["bosses"].ContainsKey(heroId))
        {
            string emblemId = ConfigManager.DATA_GAMESAVE["bosses"][heroId]["emblem"].ToString();
            if (!string.IsNullOrEmpty(emblemId))
            {
                int emblemLevel = ConfigManager.DATA_GAMESAVE["equipped"]["emblems"][emblemId].ToInt();
                return new EmblemStats(emblemId, emblemLevel);
            }
        }

        return null;
    }
}

public class ConsumableStats
{
    private List<string> _consumables = new List<string>();
    private Dictionary<HeroStatId, float> _rates;

    /// <summary>
    /// Calling this with no arguments gives an empty array, so the rates become an empty
    /// dictionary.
    /// </summary>
    public ConsumableStats(params string[] consumableIds)
    {
        if (consumableIds != null)
        {
            _consumables = new List<string>(consumableIds);
            CalcRates();
        }
    }

    public List<string> consumables { get { return _consumables; } }

    public Dictionary<HeroStatId, float> rates { get { return _rates; } }

    /// <summary>
    /// Duplicate ids are ignored, but the rates are still rebuilt from the whole list.
    /// </summary>
    public void AddConsumable(string consumableId)
    {
        if(!_consumables.Contains(consumableId))
        {
            _consumables.Add(consumableId);
        }

        CalcRates();
    }

    /// <summary>
    /// Sums the statBoost values of all listed consumables for each stat. For example, boosters
    /// giving 5 and 3 to the same stat total 8. Enum.Parse throws on a key that is not a HeroStatId
    /// name.
    /// </summary>
    private void CalcRates()
    {
        _rates = new Dictionary<HeroStatId, float>();

        foreach(var consumableId in _consumables)
        {
            var booster = ConfigManager.mergedInventoryConfig[consumableId];
            if (booster.ContainsKey("statBoost"))
            {
                var statBoost = booster["statBoost"];
                for(int i = 0; i < statBoost.Count; i++)
                {
                    var key = (HeroStatId)Enum.Parse(typeof(HeroStatId), statBoost.GetKeyByIndex(i));
                    if (!_rates.ContainsKey(key))
                    {
                        _rates.Add(key, statBoost[i].ToFloat());
                    }
                    else
                    {
                        _rates[key] += statBoost[i].ToFloat();
                    }
                }
            }
        }
    }

    public float GetAddedValue(HeroStatId statId, float oriValue)
    {
        if (_rates.ContainsKey(statId))
        {
            return _rates[statId] + oriValue;
        }

        return 0;
    }

    public static ConsumableStats GetPlayerStats()
    {
        var actives = ConfigManager.GetActiveBoosters();
        if (actives != null && actives.Length > 0)
        {
            return new ConsumableStats(actives);
        }

        return null;
    }
}

public class BuffStats
{
    public Dictionary<HeroStatId, float> rates { get { return _rates; } }

    private Dictionary<HeroStatId, float> _rates;

    public BuffStats(GameType gameType = GameType.Training, bool isPlayer = false)
    {
        GetStageBuffStats(gameType);
    }

    /// <summary>
    /// Multiplies the raw buff value by the original value, and returns 0 for stats with no buff.
    /// </summary>
    public float GetAddedValue(HeroStatId statId, float oriValue)
    {
        if (rates.ContainsKey(statId))
        {
            return rates[statId] * oriValue;
        }

        return 0;
    }

    private void GetStageBuffStats(GameType gameType)
    {
        JsonData buffs = null;
        _rates = new Dictionary<HeroStatId, float>();

        // Only Galaxy matches read buffs from the save, so every other game type gets empty rates.
        if (gameType == GameType.Galaxy && ConfigManager.DATA_GAMESAVE.ContainsKey("galaxyMatchBuff"))
        {
            buffs = ConfigManager.DATA_GAMESAVE["galaxyMatchBuff"];
        }

        if (buffs != null)
        {
            for (int i = 0; i < buffs.Count; i++)
            {
                float val = buffs[i].ToFloat();
                HeroStatId key = (HeroStatId)Enum.Parse(typeof(HeroStatId), buffs.GetKeyByIndex(i));
                rates.Add(key, val);
            }
        }
    }
}
