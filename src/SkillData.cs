/*
 * One entry of the small skill table (CONFIG_SmallSkillData): the settings a fighter's skill slot
 * charges, pays, fires and flies with. Each value is read from the entry's key of the same name;
 * a key left out keeps the default written beside the field. An entry of the table converts to
 * its SkillData, made once and kept, so the same entry always gives the same object; its id is
 * the entry's key in the table.
 */
using System.Collections.Generic;
using LitJson;
using UnityEngine;

public class SkillData
{
	public string id;
	/// <summary>
	/// "throw", "kame", "disc", "bomb" or "ulti".
	/// </summary>
	public string type = "throw";

	public float damage;
	public float mana;
	public float cooldown;
	public float moveSpeed;

	/// <summary>
	/// Charging raises the multiplier from 1 by multPerSec each second, up to maxMult.
	/// </summary>
	public float maxMult = 1f;
	public float multPerSec = 1f;
	public bool isInstantMax;

	public float castTime;
	public float fireFinishingTime;
	public bool isFireFinishingTimeMult;
	public bool waitForFireEvent;
	public bool spawnProjOnAnimFinish;
	public Vector3 prelaunchOffset;

	public float spread;
	public float spreadPerMult;
	public int pellets;
	public int pelletLevel;
	public float pelletDelay;
	public int pelletsToKnockdown;
	public float pelletKnockdownFlyMult = 1f;

	public bool isInstant;
	public float rayHeight = 0.5f;
	public bool canPierceOnGround;
	public bool canBeamPierceShield;

	public bool isHorizontalBomb;
	public bool hideIndicator;
	public bool stopOnTarget;

	public bool isTeleport;
	public bool carryOwner;
	public Vector2 carryOwnerOffset;

	public bool hasChargeEffect;
	public bool requireWeapon;
	public bool isUlti;

	public SkillData(string id, JsonData data)
	{
		this.id = id;
		type = ReadString(data, "type", type);
		damage = ReadFloat(data, "damage", damage);
		mana = ReadFloat(data, "mana", mana);
		cooldown = ReadFloat(data, "cooldown", cooldown);
		moveSpeed = ReadFloat(data, "moveSpeed", moveSpeed);
		maxMult = ReadFloat(data, "maxMult", maxMult);
		multPerSec = ReadFloat(data, "multPerSec", multPerSec);
		isInstantMax = ReadBool(data, "isInstantMax", isInstantMax);
		castTime = ReadFloat(data, "castTime", castTime);
		fireFinishingTime = ReadFloat(data, "fireFinishingTime", fireFinishingTime);
		isFireFinishingTimeMult = ReadBool(data, "isFireFinishingTimeMult", isFireFinishingTimeMult);
		waitForFireEvent = ReadBool(data, "waitForFireEvent", waitForFireEvent);
		spawnProjOnAnimFinish = ReadBool(data, "spawnProjOnAnimFinish", spawnProjOnAnimFinish);
		prelaunchOffset = ReadVector(data, "prelaunchOffset", prelaunchOffset);
		spread = ReadFloat(data, "spread", spread);
		spreadPerMult = ReadFloat(data, "spreadPerMult", spreadPerMult);
		pellets = (int)ReadFloat(data, "pellets", pellets);
		pelletLevel = (int)ReadFloat(data, "pelletLevel", pelletLevel);
		pelletDelay = ReadFloat(data, "pelletDelay", pelletDelay);
		pelletsToKnockdown = (int)ReadFloat(data, "pelletsToKnockdown", pelletsToKnockdown);
		pelletKnockdownFlyMult = ReadFloat(data, "pelletKnockdownFlyMult", pelletKnockdownFlyMult);
		isInstant = ReadBool(data, "isInstant", isInstant);
		rayHeight = ReadFloat(data, "rayHeight", rayHeight);
		canPierceOnGround = ReadBool(data, "canPierceOnGround", canPierceOnGround);
		canBeamPierceShield = ReadBool(data, "canBeamPierceShield", canBeamPierceShield);
		isHorizontalBomb = ReadBool(data, "isHorizontalBomb", isHorizontalBomb);
		hideIndicator = ReadBool(data, "hideIndicator", hideIndicator);
		stopOnTarget = ReadBool(data, "stopOnTarget", stopOnTarget);
		isTeleport = ReadBool(data, "isTeleport", isTeleport);
		carryOwner = ReadBool(data, "carryOwner", carryOwner);
		carryOwnerOffset = ReadVector(data, "carryOwnerOffset", carryOwnerOffset);
		hasChargeEffect = ReadBool(data, "hasChargeEffect", hasChargeEffect);
		requireWeapon = ReadBool(data, "requireWeapon", requireWeapon);
		isUlti = ReadBool(data, "isUlti", type == "ulti");
	}

	static Dictionary<JsonData, SkillData> cache = new Dictionary<JsonData, SkillData>(ReferenceEqualityComparer.Instance);

	public static implicit operator SkillData(JsonData data)
	{
		if (data == null)
			return null;
		SkillData sd;
		if (!cache.TryGetValue(data, out sd))
		{
			sd = new SkillData(FindId(data), data);
			cache.Add(data, sd);
		}
		return sd;
	}

	static string FindId(JsonData data)
	{
		var table = ConfigManager.CONFIG_SmallSkillData;
		if (table != null && table.IsObject)
		{
			foreach (var key in table.Keys)
			{
				if (ReferenceEquals(table[key], data))
					return key;
			}
		}
		return ReadString(data, "id", null);
	}

	static bool Has(JsonData data, string key)
	{
		return data != null && data.IsObject && data.ContainsKey(key) && data[key] != null;
	}

	static string ReadString(JsonData data, string key, string def)
	{
		return Has(data, key) ? data[key].ToString() : def;
	}

	static float ReadFloat(JsonData data, string key, float def)
	{
		return Has(data, key) ? data[key].ToFloat() : def;
	}

	static bool ReadBool(JsonData data, string key, bool def)
	{
		return Has(data, key) ? data[key].ToBool() : def;
	}

	/// <summary>
	/// Reads [x, y, z] or {"x":..,"y":..,"z":..}; missing parts are 0.
	/// </summary>
	static Vector3 ReadVector(JsonData data, string key, Vector3 def)
	{
		if (!Has(data, key))
			return def;
		var v = data[key];
		if (v.IsArray)
			return new Vector3(v.Count > 0 ? v[0].ToFloat() : 0, v.Count > 1 ? v[1].ToFloat() : 0, v.Count > 2 ? v[2].ToFloat() : 0);
		if (v.IsObject)
			return new Vector3(Has(v, "x") ? v["x"].ToFloat() : 0, Has(v, "y") ? v["y"].ToFloat() : 0, Has(v, "z") ? v["z"].ToFloat() : 0);
		return def;
	}
}
