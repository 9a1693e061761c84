/*
 * Builds a hero's combat stats by layering sources onto config base values, and records each layer
 * separately so its power-rating share can be reported. The constructor stores the inputs and
 * calls CalcStats. CalcStats resolves the hero level, the upgrades, the emblem, the consumables
 * and the buffs, then runs each stat through the additive chain. It then applies the multiplier
 * passes in order: power mult, system boss, versus level, fire crit, class opposition and stamina.
 * Each pass reads finalStats as the earlier steps left it, so later multipliers compound on
 * earlier ones. HeroLevelStats and HeroStatUpgrades turn levels into added values through
 * ConfigManager.GetUpgradeAmount.
 */
using System.Collections.Generic;
using UnityEngine;

public class HeroStats
{
	#region STATIC

	/// <summary>
	/// Stats that receive hero-level gains and hero bonuses. This is also the default stat set for
	/// ApplyStatsMultToFinal and the key set filled by HeroLevelStats and HeroStatUpgrades.
	/// </summary>
	public static List<HeroStatId> UpgradableHeroStats = new List<HeroStatId> { HeroStatId.Health, HeroStatId.Mana, HeroStatId.Armor, HeroStatId.Resist, HeroStatId.Melee, HeroStatId.Spell };

	/// <summary>
	/// In GetAddedStatsMult and the hero-bonus step, a multiplier on these stats is scaled by the
	/// current value. For other stats the multiplier is added as a flat amount.
	/// </summary>
	public static List<HeroStatId> absoluteStats = new List<HeroStatId> { HeroStatId.Health, HeroStatId.Mana };
	public static List<HeroStatId> classOpStats = new List<HeroStatId> { HeroStatId.Health, HeroStatId.Melee, HeroStatId.Spell };
	public static List<HeroStatId> powerMultStats = new List<HeroStatId> { HeroStatId.Health, HeroStatId.Mana, HeroStatId.Melee, HeroStatId.Spell };
	public static List<HeroStatId> systemBossStats = new List<HeroStatId> { HeroStatId.Health, HeroStatId.Mana, HeroStatId.Melee, HeroStatId.Spell };
	public static List<HeroStatId> staminaStats = new List<HeroStatId> { HeroStatId.Melee, HeroStatId.Spell };
	public static List<HeroStatId> versusLevelStats = new List<HeroStatId> { HeroStatId.Health, HeroStatId.Mana, HeroStatId.Melee, HeroStatId.Spell };

	
	/// <summary>
	/// Maps a stamina threshold to a stat factor. ApplyStamina takes the first entry whose key is
	/// at or above the current stamina and uses value minus 1 as a multiplier on Melee and Spell.
	/// </summary>
	public static Dictionary<float, float> STAMINA_RATES = new Dictionary<float, float>()
	{
		{0.2f, 0.2f},
		{0.5f, 0.7f},
		{0.9f, 1f},
		{1f, 1.2f},
	};
	#endregion

	#region Public

	public string heroId;
	public int heroLevel;
	public GameType gameType;
	public bool isPlayer;
	public GalaxyEnemyNode node;
	public string enemyHeroId;
	/// <summary>
	/// Power multiplier passed to ApplyPowerMult. A value of 0 lets a Galaxy enemy fall back to its
	/// node's powerMult.
	/// </summary>
	public float statAddedMult = 0f;

	public HeroLevelStats heroLevelStats;
	public HeroStatUpgrades upgradeStats;
	public EmblemStats emblemStats;
	public ConsumableStats consumableStats;
	public BuffStats buffStats;
 
	public int versusGameIndex = 1; // only relevant for versus mode
	
	/// <summary>
	/// Defaults of -1 for the level and null for the stat sources mean CalcStats resolves them from
	/// the save, the node or the opponent.
	/// </summary>
	public HeroStats(string heroId, int heroLevel = -1, GameType gameType = GameType.Training, bool isPlayer = true, GalaxyEnemyNode node = null,
		int versusGameIndex = 1, HeroStatUpgrades upgradedStats = null, EmblemStats emblemStats = null, ConsumableStats consumableStats = null,
		BuffStats buffStats = null, string enemyHeroId = null, float statMult = 0f)
	{
		this.statAddedMult = statMult;

		this.heroId = heroId;
		this.heroLevel = heroLevel;
		this.gameType = gameType;
		this.isPlayer = isPlayer;
		this.node = node;
		this.versusGameIndex = versusGameIndex;
		this.upgradeStats = upgradedStats;
		this.emblemStats = emblemStats;
		this.consumableStats = consumableStats;
		this.buffStats = buffStats;
		this.enemyHeroId = enemyHeroId;

		// This only logs; the constructor still runs CalcStats, whose Galaxy enemy branches use
		// the node.
		if (this.gameType == GameType.Galaxy && !this.isPlayer && this.node == null)
		{
			Debug.LogError("ERROR: node is required if gameType is Galaxy and is not player.");
		}

		// The stat dictionaries and power ratings are only filled here, so every property below is
		// valid as soon as this constructor returns.
		CalcStats();
	}

	/// <summary>
	/// Sets only the hero id and skips CalcStats, so all stat dictionaries stay null until
	/// CalcStats is called.
	/// </summary>
	public HeroStats(string heroId)
	{
		this.heroId = heroId;
	}

	private int _rarity = -1;
	public Dictionary<HeroStatId, float> finalStats {
		get { return _finalStats; }
	}
	public Dictionary<HeroStatId, float> baseStats {
		get { return _baseStats; }
	}	
	public Dictionary<HeroStatId, float> addedStats_heroBonus {
		get { return _addedStats_heroBonus; }
	}	
	public Dictionary<HeroStatId, float> addedStats_heroLevel {
		get { return _addedStats_heroLevel; }
	}	
	public Dictionary<HeroStatId, float> addedStats_upgrade {
		get { return _addedStats_upgrade; }
	}	
	public Dictionary<HeroStatId, float> addedStats_emblem {
		get { return _addedStats_emblem; }
	}	
	public Dictionary<HeroStatId, float> addedStats_consumable {
		get { return _addedStats_consumable; }
	}	
	public Dictionary<HeroStatId, float> addedStats_buff {
		get { return _addedStats_buff; }
	}	
	public Dictionary<HeroStatId, float> addedStats_classOp {
		get { return _addedStats_classOp; }
	}	
	public Dictionary<HeroStatId, float> addedStats_stamina {
		get { return _addedStats_stamina; }
	}	
	public Dictionary<HeroStatId, float> addedStats_powerMult {
		get { return _addedStats_powerMult; }
	}	
	public Dictionary<HeroStatId, float> addedStats_systemBoss {
		get { return _addedStats_systemBoss; }
	}
	public Dictionary<HeroStatId, float> addedStats_versusLevel {
		get { return _addedStats_versusLevel; }
	}
	public HeroClass heroClass {
		get { return _heroClass; }
	}
	public int powerRating {
		get { return _powerRating; }
	}
	public int rarity {
		// Computed lazily and cached. A -1 result from an empty heroId is not cached, so it is
		// recomputed on each access.
		get { 
			if (_rarity < 0) _rarity = GetRarity(heroId);
			return _rarity;
		}
	}
	public static int GetRarity(string heroId) {
		if (string.IsNullOrEmpty(heroId)) return -1;
		// Reads the character's "rare" config entry as the name of a Rarity member and returns
		// that member's integer value.
		return (int)(Rarity)System.Enum.Parse(typeof(Rarity), ConfigManager.CONFIG_CHARACTERS[heroId]["rare"].ToString());
	}
	public int prAdd_base {
		get { return _prAdd_base; }
	}
	public int prAdd_heroBonus {
		get { return _prAdd_heroBonus; }
	}
	public int prAdd_heroLevel {
		get { return _prAdd_heroLevel; }
	}
	public int prAdd_upgrade {
		get { return _prAdd_upgrade; }
	}
	public int prAdd_emblem {
		get { return _prAdd_emblem; }
	}
	public int prAdd_consumable {
		get { return _prAdd_consumable; }
	}
	public int prAdd_buff {
		get {return _prAdd_buff; }
	}
	public int prAdd_classOp {
		get {return _prAdd_classOp; }
	}
	public int prAdd_stamina {
		get { return _prAdd_stamina; }
	}
	public int prAdd_powerMult {
		get { return _prAdd_powerMult; }
	}
	public int prAdd_systemBoss {
		get { return _prAdd_systemBoss; }
	}
	public int prAdd_versusLevel {
		get { return _prAdd_versusLevel; }
	}

	#endregion


	#region STATIC FUNCTIONS

	public static HeroStats GetPlayerHeroStats(string heroId, GameType gameType = GameType.Training, string opponentId = null)
	{
		var defaultMult = 0f;
		// A level of -1 makes CalcStats read the player's saved level, and null upgrades make it
		// read the saved upgrades.
		return new HeroStats(heroId, -1, gameType, true, null, 1, null, null, null, null, opponentId, defaultMult);
	}
	public static HeroStats GetEnemyHeroStats(string heroId, GameType gameType = GameType.Training, string opponentId = null, GalaxyEnemyNode node = null, int versusGameIndex = 1)
	{
		var defaultMult = 0f;
		return new HeroStats(heroId, -1, gameType, false, node, versusGameIndex, null, null, null, null, opponentId, defaultMult);
	}
	public static HeroStats GetMaxHeroStats(string heroId, GameType gameType = GameType.Training, string opponentId = null, GalaxyEnemyNode node = null, int versusGameIndex = 1)
	{
		var defaultMult = 0f;
		// Fixes hero level 5 and an AI upgrade level of 50 for all six stats, which is the upper
		// clamp in HeroStatUpgrades.
		return new HeroStats(heroId, 5, gameType, false, node, versusGameIndex, HeroStatUpgrades.GetAIStats(50), null, null, null, opponentId, defaultMult);
	}
	public static HeroStats GetLinearHeroStats(string heroId, GameType gameType = GameType.Training, string opponentId = null, GalaxyEnemyNode node = null, int versusGameIndex = 1, int heroLevel = 5, int upgradeLevel = 50)
	{
		var defaultMult = 0f;
		// Same as GetMaxHeroStats but with a caller-chosen level and upgrade level. Upgrade levels
		// above 50 are clamped to 50 by HeroStatUpgrades.
		return new HeroStats(heroId, heroLevel, gameType, false, node, versusGameIndex, HeroStatUpgrades.GetAIStats(upgradeLevel), null, null, null, opponentId, defaultMult);
	}
	#endregion
	#region CalcStats


	// Variables
	private Dictionary<HeroStatId, float> _finalStats;
	private Dictionary<HeroStatId, float> _baseStats;
	private Dictionary<HeroStatId, float> _addedStats_heroBonus;
	private Dictionary<HeroStatId, float> _addedStats_heroLevel;
	private Dictionary<HeroStatId, float> _addedStats_upgrade;
	private Dictionary<HeroStatId, float> _addedStats_emblem;
	private Dictionary<HeroStatId, float> _addedStats_consumable;
	private Dictionary<HeroStatId, float> _addedStats_buff;
	private Dictionary<HeroStatId, float> _addedStats_classOp;
	private Dictionary<HeroStatId, float> _addedStats_stamina;
	private Dictionary<HeroStatId, float> _addedStats_powerMult;
	private Dictionary<HeroStatId, float> _addedStats_systemBoss;
	private Dictionary<HeroStatId, float> _addedStats_versusLevel;

	private HeroClass _heroClass;
	private int _powerRating;
	
	private int _prAdd_base;
	private int _prAdd_heroBonus;
	private int _prAdd_heroLevel;
	private int _prAdd_upgrade;
	private int _prAdd_emblem;
	private int _prAdd_consumable;
	private int _prAdd_buff;
	private int _prAdd_classOp;
	private int _prAdd_stamina;
	private int _prAdd_powerMult;
	private int _prAdd_systemBoss;
	private int _prAdd_versusLevel;

	// Loop Check
	private string calculatedHeroId;
	/// <summary>
	/// Set only by ApplyStamina, and read only by ToString for Galaxy players.
	/// </summary>
	private float curStamina;

	/// <summary>
	/// Recomputes every stat and power rating from scratch and may be called again after changing
	/// fields. All layer dictionaries are recreated, so repeated calls do not accumulate.
	/// </summary>
	public void CalcStats()
	{
		this._rarity = GetRarity(this.heroId);
		var isHeroChanged = false;

		// Counts as a hero change only after an earlier calculation for a different id. This
		// forces the emblem, consumables and buffs to be rebuilt.
		if (!string.IsNullOrEmpty(this.calculatedHeroId) && this.heroId != this.calculatedHeroId)
		{
			isHeroChanged = true;
		}

		this._heroClass = ConfigManager.GetHeroClass(heroId);
		var ids = System.Enum.GetValues(typeof(HeroStatId)); // enum ids
		this._baseStats = new Dictionary<HeroStatId, float>();
		this._finalStats = new Dictionary<HeroStatId, float>();
		this._addedStats_heroBonus = new Dictionary<HeroStatId, float>();
		this._addedStats_heroLevel = new Dictionary<HeroStatId, float>();
		this._addedStats_upgrade = new Dictionary<HeroStatId, float>();
		this._addedStats_emblem = new Dictionary<HeroStatId, float>();
		this._addedStats_consumable = new Dictionary<HeroStatId, float>();
		this._addedStats_buff = new Dictionary<HeroStatId, float>();
		this._addedStats_classOp = new Dictionary<HeroStatId, float>();
		this._addedStats_stamina = new Dictionary<HeroStatId, float>();
		this._addedStats_powerMult = new Dictionary<HeroStatId, float>();
		this._addedStats_systemBoss = new Dictionary<HeroStatId, float>();
		this._addedStats_versusLevel = new Dictionary<HeroStatId, float>();
		// The three rate stats are seeded at 1. The main loop then adds the computed value to them
		// instead of replacing it, so a rate computed as 0 ends up at 1.
		this.finalStats.Add(HeroStatId.DebuffDurRate, 1f);
		this.finalStats.Add(HeroStatId.UltiChargeRate, 1f);
		this.finalStats.Add(HeroStatId.ExpRate, 1f);

		// A Galaxy enemy with a node always takes the node's level. Otherwise an unset level (-1)
		// comes from the save for a player, or from the opponent's level for an enemy. An enemy
		// with no opponent id keeps -1.
		if (this.gameType == GameType.Galaxy && !this.isPlayer && this.node != null)
		{
			this.heroLevel = this.node.level;
		}
		else if (this.heroLevel<0)
		{
			if (this.isPlayer) this.heroLevel = ConfigManager.GetHeroLevel(this.heroId);
			else if (!string.IsNullOrEmpty(this.enemyHeroId))
			{
				this.heroLevel = ConfigManager.GetHeroLevel(this.enemyHeroId);
			}
		}


		// The existing HeroLevelStats object is reused and refilled, not replaced.
		if (this.heroLevelStats == null)
		{
			this.heroLevelStats = new HeroLevelStats(this.heroLevel);
		}else
		{
			this.heroLevelStats.CalcStats(this.heroLevel);
		}
		

		// upgrades
		if (this.gameType == GameType.Galaxy && !this.isPlayer && this.node != null)
		{
			// A Galaxy enemy's upgrades always come from its node, even when upgrades were passed
			// in.
			this.upgradeStats = HeroStatUpgrades.GetAIStats(this.node.upgrade);
		}
		else if (this.upgradeStats == null)
		{
			if (!this.isPlayer && !string.IsNullOrEmpty(enemyHeroId))
			{
				// An enemy with an opponent mirrors the opponent: its highest saved upgrade level
				// is applied to all six stats. For example, saved levels of 10, 30 and 20 give 30
				// everywhere.
				this.upgradeStats = HeroStatUpgrades.GetAIStats(HeroStatUpgrades.GetPlayerStats(this.enemyHeroId).GetHighestLevel());
			}else
			{
				this.upgradeStats = HeroStatUpgrades.GetPlayerStats(this.heroId);
			}
			
		}

		if (this.emblemStats == null || isHeroChanged)
		{
			this.emblemStats = this.InitEmblem();
		}
		// Consumables and buffs are only created for a Galaxy player. In other modes they stay as
		// passed in, which may be null, and those layers are then skipped.
		if (this.consumableStats == null || isHeroChanged)
		{
			if (this.gameType == GameType.Galaxy && this.isPlayer)
			{
				this.consumableStats = ConsumableStats.GetPlayerStats();
			}
		}

		if (this.buffStats == null || isHeroChanged)
		{
			if (this.gameType == GameType.Galaxy && this.isPlayer)
			{
				this.buffStats = new BuffStats(this.gameType, this.isPlayer);
			}
		}

		// Each stat passes through base, hero level, upgrade, emblem, consumable, buff and hero
		// bonus in that order. Emblem, consumable and buff receive the running statVal, so their
		// rate-based additions build on everything added before them.
		foreach (HeroStatId id in ids)
		{
			baseStats[id] = ConfigManager.GetBaseStat(heroId, id);
			float statVal = baseStats[id];
			if (UpgradableHeroStats.Contains(id))// Hero Level
			{
				this.addedStats_heroLevel.AddOrSet<HeroStatId, float>(id, this.heroLevelStats.addedValues[id]);
				statVal = EvneLin.Utils.AddStat(id, statVal, this.addedStats_heroLevel[id]);
			}
			if (this.upgradeStats != null)// Upgrades
			{
				if (this.upgradeStats.addedValues.ContainsKey(id))
				{
					this.addedStats_upgrade.AddOrSet<HeroStatId, float>(id, this.upgradeStats.addedValues[id]);
					statVal = EvneLin.Utils.AddStat(id, statVal, this.addedStats_upgrade[id]);
				}
			}
			if (this.emblemStats != null) // Emblems
			{
				if (this.emblemStats.rates.ContainsKey(id))
				{
					this.addedStats_emblem.AddOrSet<HeroStatId, float>(id, this.emblemStats.GetAddedValue(id, statVal));
					statVal = EvneLin.Utils.AddStat(id, statVal, this.addedStats_emblem[id]);
				}
			}
			if (this.consumableStats != null)// Consumables
			{
				if (this.consumableStats.rates.ContainsKey(id))
				{
					this.addedStats_consumable.AddOrSet<HeroStatId, float>(id, this.consumableStats.GetAddedValue(id, statVal));
					statVal = EvneLin.Utils.AddStat(id, statVal, this.addedStats_consumable[id]);
				}
			}
			if (this.buffStats != null)// Buffs
			{
				if (this.buffStats.rates.ContainsKey(id))
				{
					this.addedStats_buff.AddOrSet<HeroStatId, float>(id, this.buffStats.GetAddedValue(id, statVal));
					statVal = EvneLin.Utils.AddStat(id, statVal, this.addedStats_buff[id]);
				}
			}

			// Hero Bonus
			if (UpgradableHeroStats.Contains(id))
			{
				// The hero bonus is a factor around 1. For Health at 1000 with a bonus of 1.1, add
				// is 0.1 and the stored addition is 100. For Melee the stored addition is just
				// 0.1.
				float bonus = ConfigManager.GetHeroStatBonus(heroId, id);
				float add = bonus - 1f;
				this.addedStats_heroBonus.AddOrSet<HeroStatId, float>(id, absoluteStats.Contains(id) ? statVal * add : add); // if absolute, multiply by stat value;
				statVal = EvneLin.Utils.AddStat(id, statVal, this.addedStats_heroBonus[id]);
			}


			// Add total
			if (this.finalStats.ContainsKey(id))
			{
				this.finalStats[id] += statVal;
			}
			else
			{
				this.finalStats.Add(id, statVal);
			}
		}

		// These passes run after the loop because they need every stat in finalStats.
		// ApplyStatsMultToFinal indexes finalStats directly.
		this.ApplyPowerMult(this.statAddedMult);
		this.ApplySystemBoss();
		this.ApplyVersusLevel();

		// The fire crit additions come after the power passes and before class opposition and
		// stamina. They change only CritRate and CritMult.
		if (this.heroClass == HeroClass.FIRE)
		{
			this.finalStats[HeroStatId.CritRate] += ConfigManager.CONFIG_Game["fireCritRateAdd"].ToFloat();
			this.finalStats[HeroStatId.CritMult] += ConfigManager.CONFIG_Game["fireCritMultAdd"].ToFloat();
		}

		// class oppositions
		this.ApplyClassOpposition();
		this.ApplyStamina();

		// The total rating comes from finalStats. Each prAdd value rates one layer's dictionary on
		// its own. Layers that did not apply keep the empty dictionaries created above.
		this._powerRating = ConfigManager.GetPowerRatingFromStats(this.heroId, this.finalStats);
		
		this._prAdd_base = ConfigManager.GetPowerRatingFromStats(this.heroId, this.baseStats);
		this._prAdd_heroBonus = ConfigManager.GetPowerRatingFromStats(this.heroId, this.addedStats_heroBonus);
		this._prAdd_heroLevel = ConfigManager.GetPowerRatingFromStats(this.heroId, this.addedStats_heroLevel);
		this._prAdd_upgrade = ConfigManager.GetPowerRatingFromStats(this.heroId, this.addedStats_upgrade);
		this._prAdd_emblem = ConfigManager.GetPowerRatingFromStats(this.heroId, this.addedStats_emblem);
		this._prAdd_consumable = ConfigManager.GetPowerRatingFromStats(this.heroId, this.addedStats_consumable);
		this._prAdd_buff = ConfigManager.GetPowerRatingFromStats(this.heroId, this.addedStats_buff);
		this._prAdd_classOp = ConfigManager.GetPowerRatingFromStats(this.heroId, this.addedStats_classOp);
		this._prAdd_stamina = ConfigManager.GetPowerRatingFromStats(this.heroId, this.addedStats_stamina);
		this._prAdd_powerMult = ConfigManager.GetPowerRatingFromStats(this.heroId, this.addedStats_powerMult);
		this._prAdd_systemBoss = ConfigManager.GetPowerRatingFromStats(this.heroId, this.addedStats_systemBoss);
		this._prAdd_versusLevel = ConfigManager.GetPowerRatingFromStats(this.heroId, this.addedStats_versusLevel);


		// Recorded last so that the next call can detect a hero change.
		this.calculatedHeroId = this.heroId;
	}

	public override string ToString()
	{
		string msg = "\n";
		msg += "heroId " + this.heroId + ", heroLevel " + this.heroLevel +
		       ", gameType " + this.gameType.ToString() +
		       ", isPlayer " + this.isPlayer +
		       ", node " + this.node +
		       ", enemyHeroId " + this.enemyHeroId +
		       ", versusGameIndex " + this.versusGameIndex +
		       ",\npowerRating " + this.powerRating +
		       ", prAdd_base " + this.prAdd_base +
		       ", prAdd_heroBonus " + this.prAdd_heroBonus +
		       ", prAdd_classOp " + this.prAdd_classOp +
		       ", prAdd_stamina " + this.prAdd_stamina +
		       ", prAdd_systemBoss " + this.prAdd_systemBoss +
		       ", prAdd_buff " + this.prAdd_buff +
		       ", prAdd_consumable " + this.prAdd_consumable +
		       ", prAdd_upgrade " + this.prAdd_upgrade +
		       ", prAdd_emblem " + this.prAdd_emblem +
		       ", prAdd_heroLevel " + this.prAdd_heroLevel +
		       ", prAdd_powerMult " + this.prAdd_powerMult +
		       ", prAdd_versusLevel " + this.prAdd_versusLevel;

		msg += "\nSTATS:";
		
		int count = 0;
		foreach(KeyValuePair<HeroStatId, float> pair in this.finalStats)
		{
			msg += (count >0 ? ", " : " ") + pair.Key.ToString() + " " + pair.Value;
			count++;
		}
		// Stamina is only loaded for Galaxy players, so it is printed only for them.
		if (this.isPlayer && gameType == GameType.Galaxy)
		{
			msg += ", stamina " + this.curStamina;
		}

		msg += "\n\n";

		return msg;

	}

	private void ApplyPowerMult(float addedMult = 0f)
	{
		// An explicit non-zero multiplier wins. Otherwise a Galaxy enemy whose node has a
		// powerMult other than 1 uses node.powerMult - 1; for example, 1.25 gives +0.25 on the
		// power stats.
		if (addedMult == 0f && !isPlayer && gameType == GameType.Galaxy && node.powerMult != 1f)
		{
			addedMult = node.powerMult - 1f;
		}
		_addedStats_powerMult = ApplyStatsMultToFinal(addedMult, powerMultStats);
	}
	private void ApplySystemBoss()
	{
		if (!isPlayer && gameType == GameType.Galaxy && node.isSystemBoss)
		{
			float add = 0;
			// This reduces to the system's power mult minus 1. A mult of 1.5 gives +0.5 and a mult
			// of 0.8 gives -0.2.
			add = -(1f-ConfigManager.GetSystemBossPowerMult(node.planet.systemId));
			_addedStats_systemBoss = ApplyStatsMultToFinal(add, systemBossStats);
		}
	}
	private void ApplyVersusLevel()
	{
		if (!isPlayer && gameType == GameType.Versus)
		{
			float add = 1f;
			// The first versus game gets no boost. Game 3 with a versusIncrRate of 0.1 gives a
			// multiplier of 0.2.
			add = (versusGameIndex - 1) * ConfigManager.CONFIG_Game["versusIncrRate"].ToFloat();
			_addedStats_versusLevel = ApplyStatsMultToFinal(add, versusLevelStats);
		}
	}

	/// <summary>
	/// Adds the computed deltas into finalStats and returns them, so callers can store them as that
	/// layer's added stats for the power rating. isMultiply treats every listed stat as absolute.
	/// </summary>
	private Dictionary<HeroStatId, float> ApplyStatsMultToFinal(float mult, List<HeroStatId> statIds = null, bool isMultiply = false)
	{
        if (statIds == null) statIds = UpgradableHeroStats;
		Dictionary<HeroStatId, float> addedValues = GetAddedStatsMult(mult, statIds, finalStats, isMultiply);
		foreach (HeroStatId id in statIds)
		{
			finalStats[id] += addedValues[id];
		}

		return addedValues;
	}
	private Dictionary<HeroStatId, float> GetAddedStatsMult(float mult, List<HeroStatId> statIds, Dictionary<HeroStatId, float> oriStats, bool isMultiply = false)
	{
		Dictionary<HeroStatId, float> addedValues = new Dictionary<HeroStatId, float>();
		foreach (HeroStatId id in statIds)
		{
			// Absolute stats, or all stats when isMultiply is set, are scaled by their current
			// value. A value of 0 falls back to the flat mult. For example, Health 1000 with mult
			// 0.1 gives add 100, while Melee gets add 0.1.
			float add = ((absoluteStats.Contains(id) || isMultiply) && oriStats[id] != 0) ? mult * oriStats[id] : mult;
			// The stored delta is the AddStat result minus the old value. Any rule AddStat applies
			// to the combination is therefore carried into the recorded addition.
			addedValues.Add(id, EvneLin.Utils.AddStat(id, oriStats[id], add) - oriStats[id]);
		}
		return addedValues;
	}

	
	/// <summary>
	/// Inits the emblem.
	/// </summary>
	private EmblemStats InitEmblem()
	{
		EmblemStats emblemStats = null; // output
		string emblemType = null; // emblem type
		int emblemLevel = 0; // emblem Level
		bool firstEmblemDrop = false;

		// A player uses the emblem saved for this hero, if the hero is in the save's bosses.
		if (this.isPlayer) // is Player
		{
			if (ConfigManager.DATA_GAMESAVE["bosses"].ContainsKey(this.heroId))
			{
				emblemType = ConfigManager.DATA_GAMESAVE["bosses"][this.heroId]["emblem"].ToString();
			}

		}else if (this.gameType == GameType.Galaxy)
		{
			// A Galaxy boss node drops its planet's configured emblem type. Without one, the
			// configured free type is used only when no emblems are unlocked yet, and that case is
			// marked as the first drop.
			if (this.node.isBoss && this.node.planet!=null)
			{
				if (this.node.planet.planetConfig.ContainsKey("dropType"))
				{
					emblemType = this.node.planet.planetConfig["dropType"].ToString();
				}else
				{
					if (ConfigManager.GetTotalUnlockedEmblems() == 0)
					{
						emblemType = ConfigManager.CONFIG_Game["freeEmblemDropType"].ToString();
						firstEmblemDrop = true;
					}
				}	
			}
			
		}else if (this.gameType == GameType.Versus)
		{
			float chance = 0;
			// The chance is 0 at level 1 and below. At level 2 it is 0.25 + 2/5 = 0.65, and from
			// level 4 upward it is at least 1.05, so the emblem always applies.
			chance = heroLevel > 1 ? 0.25f + heroLevel/5f : 0;

			float[] probArray = new float[ConfigManager.CONFIG_Equips["emblem"].Count];
			
			int favoriteEmblem = ConfigManager.CONFIG_Equips["emblem"].GetIndexByKey(ConfigManager.CONFIG_CHARACTERS[this.heroId]["favoriteEmblem"].ToString());
			for (int i=0; i<probArray.Length; i++)
			{
				// The hero's favorite emblem gets a weight of a quarter of the emblem count and
				// every other emblem gets 1. With 8 emblems, the favorite has weight 2 against 1
				// for each of the rest.
				probArray[i] = i == favoriteEmblem ? probArray.Length/4f : 1f;
			}

			// The emblem index is rolled before the chance check, and is discarded when the chance
			// fails.
			int index = EvneLin.Utils.RollChance(probArray);
			if (chance >= Random.value)
			{
				emblemType = ConfigManager.CONFIG_Equips["emblem"].GetKeyByIndex(index);
			}
		}

		if (!string.IsNullOrEmpty(emblemType))
		{
			if (this.isPlayer)
			{
				// A player's emblem level is read from the saved equipped emblems for that type.
				emblemLevel = ConfigManager.DATA_GAMESAVE["equipped"]["emblems"][emblemType].ToInt();
			}else if (gameType == GameType.Galaxy)
			{
				if (!firstEmblemDrop)
				{
					if (this.node.planet != null)
						emblemLevel = Random.Range(this.node.planet.planetConfig["dropLevel"][0].ToInt(), this.node.planet.planetConfig["dropLevel"][1].ToInt() + 1);
				}else
				{
					emblemLevel = 1;
				}
			}else // versus
			{
				// Scales the hero level from 0 to 5 onto the emblem level range. For example,
				// level 3 with a max of 10 gives round(6) = 6.
				emblemLevel = Mathf.RoundToInt((float)this.heroLevel / 5 * ConfigManager.maxEmblemLevel);
			}

			// Caps levels from the save, the planet config or the versus formula at the configured
			// maximum.
			if (emblemLevel > ConfigManager.maxEmblemLevel)
			{
				emblemLevel = ConfigManager.maxEmblemLevel;
			}

			emblemStats = new EmblemStats(emblemType, emblemLevel);
		}

		return emblemStats;
	}

	private void ApplyClassOpposition()
	{
		// Without an opponent this layer is skipped and its dictionary stays empty.
		if (string.IsNullOrEmpty(this.enemyHeroId))
			return;

		var oppheroClass = ConfigManager.GetHeroClass(this.enemyHeroId);

		int comparison = ConfigManager.compareClasses(heroClass, oppheroClass);
		// Only a positive comparison adds the bonus to Health, Melee and Spell. Zero or negative
		// results change nothing.
		if (comparison> 0) // opposition
		{
			_addedStats_classOp = ApplyStatsMultToFinal(ConfigManager.classOppositionBonus, classOpStats);
		}
	}

	private void ApplyStamina()
	{
		if (!isPlayer || gameType != GameType.Galaxy) return;
		// Stamina is read from the save for this hero.
		this.curStamina = ConfigManager.DATA_GAMESAVE["bosses"][this.heroId]["stamina"].ToFloat();
		float mult = 0;
		// If no threshold is at or above the stamina, mult stays 0. With the entries as listed, a
		// stamina of 0.4 skips 0.2 and matches 0.5, which gives 0.7 - 1 = -0.3.
		foreach (KeyValuePair<float, float> pair in STAMINA_RATES)
		{
			if (curStamina <= pair.Key)
			{
				mult = pair.Value - 1f;
				break;
			}
		}
		// isMultiply is true, so Melee and Spell are scaled by their current values instead of
		// taking a flat addition.
		_addedStats_stamina = ApplyStatsMultToFinal(mult, staminaStats, true);
	}

	#endregion

	#region TESTING
	/// <summary>
	/// Builds a Galaxy player from a fixed node in mapPool with max upgrades, an emblem,
	/// consumables and buffs. It then logs the final Health next to each layer's Health addition.
	/// </summary>
	public static void Test()
	{
		HeroStats stats = new HeroStats("Goku", 5, GameType.Galaxy, true, ConfigManager.mapPool["0_1"].nodes[1], 1,
			new HeroStatUpgrades(50, 50, 50, 50, 50, 50), new EmblemStats("0", 10), new ConsumableStats(new string[]{"dmg_1", "tf_1"}), new BuffStats(GameType.Galaxy, true));

		var total = stats.finalStats[HeroStatId.Health];
		var a = stats.baseStats[HeroStatId.Health];
		var b = stats.addedStats_upgrade[HeroStatId.Health];
		var b2 = stats.upgradeStats.addedValues[HeroStatId.Health];
		var c = stats.addedStats_emblem[HeroStatId.Health];
		var d = stats.addedStats_consumable[HeroStatId.Health];
		var e = stats.addedStats_buff[HeroStatId.Health];
		Debug.Log("TEST HeroStats: " + total + " " + a + " " +b+ " " +c + " " +d + " " +e);
	}
	#endregion
}


/// <summary>
/// Turns a hero level into added values for the upgradable stats.
/// </summary>
public class HeroLevelStats
{
	private int heroLevel;
	public Dictionary<HeroStatId, float> addedValues;
	public HeroLevelStats(int heroLevel)
	{
		this.heroLevel = heroLevel;
		this.addedValues = new Dictionary<HeroStatId, float>();
		
		CalcStats(heroLevel);
	}
	public void CalcStats(int heroLevel)
	{
		foreach(HeroStatId id in HeroStats.UpgradableHeroStats)
		{
			// Hero level is weighed as ten upgrade levels, so hero level 5 adds what upgrade level
			// 50 would add to each stat.
			this.addedValues.AddOrSet<HeroStatId, float>(id, ConfigManager.GetUpgradeAmount(id.ToString(), 10 * heroLevel));
		}
	}
}

/// <summary>
/// Holds per-stat upgrade levels and the added values they produce.
/// </summary>
public class HeroStatUpgrades
{
	public Dictionary<HeroStatId, int> upgradeLevels;
	public Dictionary<HeroStatId, float> addedValues;
	public HeroStatUpgrades(int HealthLevel = 0, int ManaLevel = 0, int ArmorLevel = 0, int ResistLevel = 0, int MeleeLevel = 0, int SpellLevel = 0)
	{
        this.upgradeLevels = new Dictionary<HeroStatId, int>();
        // Each level is clamped to 0–50, so for example 60 becomes 50 and -3 becomes 0.
        this.upgradeLevels.Add(HeroStatId.Health, Mathf.Clamp(HealthLevel, 0, 50));
        this.upgradeLevels.Add(HeroStatId.Mana, Mathf.Clamp(ManaLevel, 0, 50));
        this.upgradeLevels.Add(HeroStatId.Armor, Mathf.Clamp(ArmorLevel, 0, 50));
        this.upgradeLevels.Add(HeroStatId.Resist, Mathf.Clamp(ResistLevel, 0, 50));
        this.upgradeLevels.Add(HeroStatId.Melee, Mathf.Clamp(MeleeLevel, 0, 50));
        this.upgradeLevels.Add(HeroStatId.Spell, Mathf.Clamp(SpellLevel, 0, 50));
		this.CalcStats();
	}
	public void CalcStats()
	{
		// Rebuilt from upgradeLevels each time, so any later edits to the levels need another call
		// to this method.
		this.addedValues = new Dictionary<HeroStatId, float>();
		foreach (HeroStatId id in HeroStats.UpgradableHeroStats)
		{
			this.addedValues.Add(id, ConfigManager.GetUpgradeAmount(id.ToString(), this.upgradeLevels[id]));
		}
	}

	public static HeroStatUpgrades GetPlayerStats(string heroId)
	{
		// A hero missing from the save's bosses gets all-zero upgrades.
		if (!ConfigManager.DATA_GAMESAVE["bosses"].ContainsKey(heroId))
		{
			return new HeroStatUpgrades(0, 0, 0, 0, 0, 0);
		}
		
		return new HeroStatUpgrades(ConfigManager.DATA_GAMESAVE["bosses"][heroId]["upgrades"][HeroStatId.Health.ToString()].ToInt(),
			ConfigManager.DATA_GAMESAVE["bosses"][heroId]["upgrades"][HeroStatId.Mana.ToString()].ToInt(),
			ConfigManager.DATA_GAMESAVE["bosses"][heroId]["upgrades"][HeroStatId.Armor.ToString()].ToInt(),
			ConfigManager.DATA_GAMESAVE["bosses"][heroId]["upgrades"][HeroStatId.Resist.ToString()].ToInt(),
			ConfigManager.DATA_GAMESAVE["bosses"][heroId]["upgrades"][HeroStatId.Melee.ToString()].ToInt(),
			ConfigManager.DATA_GAMESAVE["bosses"][heroId]["upgrades"][HeroStatId.Spell.ToString()].ToInt()
			);
	}

	public static HeroStatUpgrades GetAIStats(int upgradeLevel)
	{
		return new HeroStatUpgrades(upgradeLevel, upgradeLevel, upgradeLevel, upgradeLevel, upgradeLevel, upgradeLevel);
	}
	public int GetHighestLevel()
	{
		// Returns the largest of the six levels, or 0 when they are all 0.
		int highestLevel = 0;
		foreach (KeyValuePair<HeroStatId, int> pair in this.upgradeLevels)
		{
			if (pair.Value > highestLevel) highestLevel = pair.Value;
		}
		return highestLevel;
	}
}
