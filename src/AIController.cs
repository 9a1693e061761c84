/*
 * Fights with targetBC against its bcEnemy through the same calls the player's CharController
 * makes. Every reaction time it picks one move: guard or dodge to another lane when the enemy
 * charges or fires a skill, follow the enemy's lane, charge a usable skill, or close in and
 * attack in melee (a heavy attack now and then). A charge is held until the wanted multiplier and
 * then released, aimed at the enemy. The tuning comes from a row of CONFIG_AI["DifLevel"]; the can*
 * flags switch single moves off.
 */
using UnityEngine;
using LitJson;

public class AIController : MonoBehaviour
{
	public BaseCharacter targetBC;

	/// <summary>
	/// Lower bound of the chance to pick an attacking move; 1 makes every decision an attack.
	/// </summary>
	public float minOffensePrio;
	/// <summary>
	/// Charges skills whatever the distance; otherwise only within GameManager.maxCharDistance.
	/// </summary>
	public bool canShootAtAnyRange;
	public bool canUseSkill1 = true;
	public bool canUseSkill2 = true;
	public bool canUseSkill3 = true;
	public bool enableMelee = true;
	public bool canUseShield = true;
	public bool canUseHeavy = true;
	/// <summary>
	/// Heavy attacks knock the enemy down; without this the AI never uses them.
	/// </summary>
	public bool canKnockdown = true;
	/// <summary>
	/// Keeps attacking an enemy that lies knocked down.
	/// </summary>
	public bool canUseMultiKnockdown = true;
	/// <summary>
	/// Guards right after getting up from a knockdown while the enemy is close.
	/// </summary>
	public bool canDefMultiKnockdown = true;
	public bool canUseSonicBlast;
	public bool alwaysMaxCharge;
	/// <summary>
	/// Kame uses in a row while electrified, counted by the fighter; past maxElectrifiedRepeats the
	/// AI picks another skill.
	/// </summary>
	public int electrifiedSlot1Uses;
	int maxElectrifiedRepeats = 3;

	// Tuning from CONFIG_AI["DifLevel"].
	string difName;
	float reactionTime = 1f;
	float aggression = 0.5f;
	float defense = 0.3f;
	float heavyRate = 0.2f;
	float skillRate = 0.4f;
	float chargeRatio = 0.5f;
	float laneRate = 0.3f;

	bool isInited;
	bool waitForStart;
	float thinkTime;
	float shieldTime;
	float heightCooldown;
	float chargeHoldTime;
	bool isCharging;
	bool wasKnockdown;

	/// <summary>
	/// Reads the tuning row difLevel (plus GameManager.aiLevelAdd unless ignoreLevelAdd), clamped to
	/// the rows there are.
	/// </summary>
	public void ApplyDifLevel(int difLevel, bool ignoreLevelAdd)
	{
		JsonData levels = ConfigManager.CONFIG_AI["DifLevel"];
		int level = Mathf.Clamp(difLevel + (ignoreLevelAdd ? 0 : GameManager.aiLevelAdd), 0, levels.Count - 1);
		JsonData row = levels[level];
		difName = row["name"].ToString();
		reactionTime = row["reactionTime"].ToFloat();
		aggression = row["aggression"].ToFloat();
		defense = row["defense"].ToFloat();
		heavyRate = row["heavyRate"].ToFloat();
		skillRate = row["skillRate"].ToFloat();
		chargeRatio = row["chargeRatio"].ToFloat();
		laneRate = row["laneRate"].ToFloat();
	}

	/// <summary>
	/// Clears what the AI was doing and lets it act, with waitForStart only once the match has
	/// started. An AI that was never initialised stays idle.
	/// </summary>
	public void InitAI(bool waitForStart)
	{
		isInited = true;
		this.waitForStart = waitForStart;
		thinkTime = reactionTime;
		shieldTime = 0f;
		heightCooldown = 0f;
		chargeHoldTime = 0f;
		isCharging = false;
		wasKnockdown = false;
		electrifiedSlot1Uses = 0;
		Debug.Log("AI " + (targetBC != null ? targetBC.name : name) + " level " + difName);
	}

	/// <summary>
	/// A lane change that bumped into the enemy is not tried again for a while.
	/// </summary>
	public void OnCancelChangeHeight()
	{
		heightCooldown = reactionTime * 3f;
	}

	void Update()
	{
		if (targetBC == null || !isInited)
			return;
		if (waitForStart && !GameManager.isGameStarted)
			return;
		if (GameManager.instance != null && GameManager.instance.isPaused)
			return;
		BaseCharacter bc = targetBC;
		BaseCharacter enemy = bc.bcEnemy;
		if (enemy == null || bc.isDead)
			return;

		if (heightCooldown > 0f)
			heightCooldown -= Time.deltaTime;
		if (shieldTime > 0f)
		{
			shieldTime -= Time.deltaTime;
			if (shieldTime <= 0f && bc.isUsingMiniShield)
				bc.StopUsingMiniShield();
		}

		if (isCharging)
		{
			UpdateCharge(bc, enemy);
			return;
		}

		thinkTime -= Time.deltaTime;
		if (thinkTime > 0f)
			return;
		thinkTime = reactionTime * Random.Range(0.75f, 1.25f);
		if (enemy.isDead || bc.isKnockdown || bc.isChangingHeight || bc.isReleasingMedium || bc.remainingKiblastShots > 0)
		{
			wasKnockdown |= bc.isKnockdown;
			return;
		}
		Think(bc, enemy);
	}

	/// <summary>
	/// Keeps aiming at the enemy's hit box (a lying enemy half a unit higher) and releases once the
	/// wanted multiplier is reached or the hold time runs out.
	/// </summary>
	void UpdateCharge(BaseCharacter bc, BaseCharacter enemy)
	{
		if (bc.totalMedChargeMult <= 0f || bc.isKnockdown || bc.isDead)
		{
			isCharging = false;
			return;
		}
		Vector3 aim = enemy.transform.position + (Vector3)enemy.hitBox.offset;
		if (enemy.isKnockdown)
			aim += Vector3.up * 0.5f;
		bc.targetFirePos = aim;

		chargeHoldTime -= Time.deltaTime;
		float maxMult = bc.skillDataSmall.maxMult;
		float wantedMult = alwaysMaxCharge ? maxMult : Mathf.Max(1f, Mathf.Round(maxMult * chargeRatio));
		if (bc.totalMedChargeMult >= wantedMult || chargeHoldTime <= 0f || enemy.isDead)
		{
			if (bc.currentMediumChargeTime >= 0f)
				bc.ReleaseMedium(true);
			isCharging = false;
		}
	}

	void Think(BaseCharacter bc, BaseCharacter enemy)
	{
		float distance = Mathf.Abs(bc.transform.position.x - enemy.transform.position.x);
		bool isMeleeRange = distance <= enemy.hitBox.size.x + bc.hitBox.size.x + 1f;

		// Just up from a knockdown with the enemy close: guard first.
		if (wasKnockdown)
		{
			wasKnockdown = false;
			if (canDefMultiKnockdown && canUseShield && isMeleeRange)
			{
				Guard(bc);
				return;
			}
		}

		bool isThreat = enemy.isChargingMedium || enemy.isReleasingMedium;
		if (isThreat && Random.value < defense)
		{
			if (enemy.heightLevel == bc.heightLevel && heightCooldown <= 0f && Random.value < 0.5f)
			{
				ChangeLane(bc, bc.heightLevel == 0 ? 1 : bc.heightLevel - 1);
				return;
			}
			if (canUseShield)
			{
				Guard(bc);
				return;
			}
		}

		if (bc.isUsingMiniShield)
			bc.StopUsingMiniShield();

		if (Random.value > Mathf.Max(aggression, minOffensePrio))
			return;

		if (canUseSonicBlast && Random.value < aggression * 0.1f)
		{
			bc.UseSkillSonicBlast();
			return;
		}

		if (enemy.heightLevel != bc.heightLevel && !enemy.isChangingHeight && heightCooldown <= 0f && Random.value < laneRate)
		{
			ChangeLane(bc, enemy.heightLevel);
			return;
		}

		int slot = PickSkillSlot(bc);
		if (slot >= 0 && Random.value < skillRate && (canShootAtAnyRange || distance <= GameManager.maxCharDistance))
		{
			StartCharge(bc, slot);
			return;
		}

		if (!enableMelee)
			return;
		if (!isMeleeRange)
		{
			// Closes in to half the charge range, or next to the enemy when melee is all it has.
			float step = Mathf.Min(distance - (enemy.hitBox.size.x + bc.hitBox.size.x), GameManager.maxCharDistance / 2f);
			float dir = Mathf.Sign(enemy.transform.position.x - bc.transform.position.x);
			bc.DashTo(new Vector3(bc.transform.position.x + dir * step, bc.transform.position.y, 0f), false, false);
			return;
		}
		if (enemy.isKnockdown && !canUseMultiKnockdown)
			return;
		if (canUseHeavy && canKnockdown && Random.value < heavyRate && !bc.CheckSkillCoolingDown("Heavy Attack"))
		{
			bc.UseHeavyAttack();
			return;
		}
		MeleeAttack(bc, enemy);
	}

	/// <summary>
	/// The attack dash ends at the near edge of the enemy's hit box, as the player's attack does.
	/// </summary>
	void MeleeAttack(BaseCharacter bc, BaseCharacter enemy)
	{
		if (bc.currentAttackRestTime > 0f || enemy.isChangingHeight)
			return;
		if (bc.objWeapon != null && !bc.objWeapon.activeSelf)
			return;
		// A body push may have put the enemy past the map's edge until its own frame brings it back.
		float enemyX = Mathf.Clamp(enemy.transform.position.x, -GameManager.mapWidth / 2f, GameManager.mapWidth / 2f);
		Vector3 pos = new Vector3(enemyX, bc.transform.position.y, 0f);
		if (bc.transform.position.x < enemyX)
			pos.x = enemyX - enemy.hitBox.size.x / 2f;
		else
			pos.x = enemyX + enemy.hitBox.size.x / 2f;
		bc.DashTo(pos, false, true);
	}

	void Guard(BaseCharacter bc)
	{
		if (!bc.isUsingMiniShield)
			bc.UseMiniShield();
		shieldTime = reactionTime * 2f;
	}

	void ChangeLane(BaseCharacter bc, int level)
	{
		if (level == bc.heightLevel)
			return;
		bc.ToZone(level);
		heightCooldown = reactionTime * 2f;
	}

	/// <summary>
	/// A random usable slot: allowed, unlocked on the fighter, not cooling down and paid for by the
	/// fighter's mana; -1 when there is none.
	/// </summary>
	int PickSkillSlot(BaseCharacter bc)
	{
		bool[] allowed = new bool[] { canUseSkill1 && bc.canSkill0, canUseSkill2 && bc.canSkill1, canUseSkill3 && bc.canSkill2 };
		if (bc.isElectrified && electrifiedSlot1Uses >= maxElectrifiedRepeats)
			allowed[1] = false;
		int found = -1;
		int count = 0;
		for (int i = 0; i < allowed.Length; i++)
		{
			if (!allowed[i])
				continue;
			SkillData sd = bc.GetSkillDataAt(i);
			if (sd == null || bc.CheckSkillCoolingDown(sd.id) || bc.mana < sd.mana)
				continue;
			count++;
			if (Random.Range(0, count) == 0)
				found = i;
		}
		return found;
	}

	void StartCharge(BaseCharacter bc, int slot)
	{
		bc.SelectedSkillSlot = slot;
		bc.tmpSelectedSkillSLot = slot;
		bc.StopAllMovements();
		bc.StartChargingMedium();
		// The fighter refuses a charge it cannot start; then nothing is held.
		isCharging = bc.totalMedChargeMult > 0f;
		chargeHoldTime = reactionTime * 4f;
	}
}
