/*
 * A box that deals a fighter's damage: a melee box on the fighter's body, or (through
 * SkillProjectile) a skill projectile. Attack switches the box on for attackLifeTime (a negative
 * life time keeps it on until FadeOut); each target is hit at most once per activation, found by
 * the 2D triggers, by a ray cast (instant beams) or, for melee boxes, by a reach test against the
 * owner's enemy. A hit goes through the target's TakeHit, credits the owner (mana, true form
 * charge), applies the box's debuff and ends a projectile that does not pierce.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AttackBox : MonoBehaviour
{
	/// <summary>
	/// Light hits stagger the target; heavy hits knock it down.
	/// </summary>
	public enum HitType
	{
		Light,
		Heavy
	}

	[Header("ATTACK BOX")]
	public AttackBoxType abType;
	public HitType hitType = HitType.Light;
	public bool isMelee = true;
	public float damage = 10f;
	/// <summary>
	/// Seconds the box stays on after Attack; negative keeps it on until FadeOut.
	/// </summary>
	public float attackLifeTime = -1f;
	/// <summary>
	/// Reach of a melee box in front of its owner, measured from the owner's centre to the enemy's.
	/// </summary>
	public float meleeRange = 1.6f;
	/// <summary>
	/// Seconds between repeated ray casts of an instant beam; zero or less casts once.
	/// </summary>
	public float hitInterval = -1f;
	public float fadeOutTime = 0.3f;
	public float flyMult = 1f;
	public bool isPiercing;
	public bool isStopOnImpact;
	public bool isDestroyedOnHitBigger = true;
	public bool ignoreWalls;
	public bool pierceShieldWall;
	public bool teleportOwnerOnHit;
	public bool isForceCrit;
	public float frcCritMult = 1f;
	public bool addsOwnerUltiCharge = true;
	public float ultiChargeAddRate = 1f;
	public bool isUlti;
	/// <summary>
	/// "freeze", "fear" or "stun", lasting debuffDur seconds scaled by the owner's DebuffDurRate.
	/// </summary>
	public string debuff;
	public float debuffDur;

	public Collider2D box;
	public GameObject model;
	public GameObject effectContainer;
	public GameObject goMuzzle;
	public Animator anim;
	public ParticleSystem effectHit;
	public AudioClip acHit;

	[NonSerialized] public BaseCharacter owner;
	[NonSerialized] public SkillData skillData;
	[NonSerialized] public int skillIndex;
	[NonSerialized] public BaseCharacter bcHit;
	[NonSerialized] public bool isHitAlready;
	[NonSerialized] public Vector3 currentHitPos;
	[NonSerialized] public float powerMult = 1f;
	[NonSerialized] public float maxPowerMult = 1f;

	protected float currentAttackLifeTime = -1f;
	protected bool isAttacking;
	protected List<Component> hitTargets = new List<Component>();
	private float currentHitInterval = -1f;
	private bool isFading;

	protected virtual void Awake()
	{
		if (box == null)
			box = GetComponent<Collider2D>();
		if (owner == null)
			owner = GetComponentInParent<BaseCharacter>();
		if (box != null)
			box.enabled = false;
	}

	/// <summary>
	/// A box starts switched off until its first attack.
	/// </summary>
	protected virtual void Start()
	{
		if (box != null && !isAttacking)
			box.enabled = false;
	}

	protected virtual void OnEnable()
	{
		isFading = false;
		isAttacking = false;
		isHitAlready = false;
		bcHit = null;
		hitTargets.Clear();
		currentAttackLifeTime = -1f;
		currentHitInterval = -1f;
		if (box != null)
			box.enabled = false;
	}

	protected virtual void OnDisable()
	{
		isAttacking = false;
		currentAttackLifeTime = -1f;
		if (box != null)
			box.enabled = false;
	}

	protected virtual void Update()
	{
		if (!isAttacking)
			return;
		// Instant beams cast again every hitInterval while they last.
		if (skillData != null && skillData.isInstant && hitInterval > 0)
		{
			currentHitInterval -= Time.deltaTime;
			if (currentHitInterval <= 0)
			{
				currentHitInterval = hitInterval;
				CastRay();
			}
		}
		if (currentAttackLifeTime > 0)
		{
			currentAttackLifeTime -= Time.deltaTime;
			if (currentAttackLifeTime <= 0)
			{
				currentAttackLifeTime = -1f;
				StopAttacking();
			}
		}
	}

	/// <summary>
	/// The multiplier scales the damage dealt in ProcessCollision; maxMult is the most it can reach.
	/// </summary>
	public void SetMult(float mult, float maxMult)
	{
		powerMult = Mathf.Max(1f, mult);
		maxPowerMult = Mathf.Max(powerMult, maxMult);
	}

	public void Attack(bool showMuzzle = true)
	{
		if (showMuzzle && goMuzzle != null)
		{
			goMuzzle.SetActive(false);
			goMuzzle.SetActive(true);
		}
		ActualAttack();
	}

	public virtual void ActualAttack()
	{
		isFading = false;
		isAttacking = true;
		isHitAlready = false;
		bcHit = null;
		hitTargets.Clear();
		currentAttackLifeTime = attackLifeTime;
		currentHitInterval = hitInterval;
		if (box != null)
			box.enabled = true;
		if (skillData != null && skillData.isInstant)
			CastRay();
		if (isMelee)
			CheckMeleeReach();
	}

	/// <summary>
	/// A melee box hits its owner's enemy when the enemy stands in front of the owner, on the same
	/// height, within meleeRange.
	/// </summary>
	void CheckMeleeReach()
	{
		if (owner == null || owner.bcEnemy == null || owner.bcEnemy == owner)
			return;
		var enemy = owner.bcEnemy;
		if (enemy.hitBox == null || !enemy.hitBox.enabled || enemy.heightLevel != owner.heightLevel || enemy.isChangingHeight)
			return;
		var dx = enemy.transform.position.x - owner.transform.position.x;
		// A positive x scale faces left.
		var facingLeft = owner.transform.localScale.x > 0;
		if (Mathf.Abs(dx) > meleeRange || (dx < 0) != facingLeft && Mathf.Abs(dx) > 0.01f)
			return;
		ProcessCollision(enemy.hitBox, enemy.transform.position + (Vector3)enemy.hitBox.offset);
	}

	void StopAttacking()
	{
		isAttacking = false;
		if (box != null)
			box.enabled = false;
	}

	/// <summary>
	/// Each cast starts with no target hit, so a beam that casts again may hit the same target again.
	/// </summary>
	public virtual void CastRay()
	{
		hitTargets.Clear();
		currentHitPos = transform.position;
	}

	protected virtual void OnTriggerEnter2D(Collider2D col)
	{
		if (!isAttacking || box == null || !box.enabled)
			return;
		ProcessCollision(col, col.bounds.center);
	}

	public virtual void ProcessCollision(Collider2D col, Vector3 hitPos = default(Vector3))
	{
		if (owner == null || col == null)
			return;
		if (hitPos == default(Vector3))
			hitPos = col.transform.position;
		var bc = col.GetComponent<BaseCharacter>();
		if (bc != null)
		{
			if (bc == owner || bc.teamId == owner.teamId || bc.isDead || hitTargets.Contains(bc))
				return;
			if (isMelee && bc.heightLevel != owner.heightLevel)
				return;
			HitCharacter(bc, hitPos);
			return;
		}
		var pet = col.GetComponent<BasePet>();
		if (pet != null)
		{
			if (pet.petOwner == null || pet.petOwner.teamId == owner.teamId || pet.isDead || hitTargets.Contains(pet))
				return;
			hitTargets.Add(pet);
			currentHitPos = hitPos;
			pet.TakeHit(damage * powerMult, this, hitPos);
			ShowHitEffect(null, hitPos, false, flyMult, pet);
			EndOnHit();
			return;
		}
		var bd = col.GetComponent<BaseDestructible>();
		if (bd != null)
		{
			if (bd.isDead || bd.teamId == owner.teamId || hitTargets.Contains(bd))
				return;
			hitTargets.Add(bd);
			currentHitPos = hitPos;
			bd.TakeHit(damage * powerMult, this);
			ShowHitEffect(null, hitPos);
			EndOnHit();
			return;
		}
		var ab = col.GetComponent<AttackBox>();
		if (ab != null && ab.owner != null && ab.owner.teamId != owner.teamId && !isMelee && !ab.isMelee)
		{
			if (ab.abType == AttackBoxType.Shield)
			{
				// An enemy shield stops a projectile unless it is a beam that pierces shields.
				if (skillData == null || !skillData.canBeamPierceShield)
				{
					currentHitPos = hitPos;
					ShowHitEffect(null, hitPos);
					FadeOut();
				}
			}
			else if (isDestroyedOnHitBigger && ab.powerMult > powerMult)
			{
				currentHitPos = hitPos;
				ShowHitEffect(null, hitPos);
				FadeOut();
			}
		}
	}

	void HitCharacter(BaseCharacter bc, Vector3 hitPos)
	{
		hitTargets.Add(bc);
		bcHit = bc;
		isHitAlready = true;
		currentHitPos = hitPos;
		var finalDamage = bc.TakeHit(damage * powerMult, this, hitPos);
		if (finalDamage > 0)
		{
			owner.hitLand(finalDamage, this);
			if (addsOwnerUltiCharge && !owner.isOnTrans && bc.maxHealth > 0)
			{
				owner.AddUltiCharge(finalDamage / bc.maxHealth * ultiChargeAddRate);
			}
			ApplyDebuff(bc);
		}
		OnHitEnemy();
		EndOnHit();
	}

	/// <summary>
	/// A projectile that neither pierces nor is a lasting beam ends on its first hit.
	/// </summary>
	void EndOnHit()
	{
		isHitAlready = true;
		if (isMelee || isPiercing || isStopOnImpact)
			return;
		if (skillData != null && skillData.isInstant)
			return;
		FadeOut();
	}

	public virtual void OnHitEnemy()
	{
		// The owner appears on the far side of the enemy it hit, facing it.
		if (teleportOwnerOnHit && owner != null && bcHit != null && !owner.isDead)
		{
			var side = owner.transform.position.x <= bcHit.transform.position.x ? 1f : -1f;
			var x = Mathf.Clamp(bcHit.transform.position.x + side * meleeRange * 0.8f, -GameManager.mapWidth / 2f, GameManager.mapWidth / 2f);
			owner.transform.position = new Vector3(x, owner.transform.position.y, owner.transform.position.z);
			owner.targetDashPos = owner.transform.position;
			owner.FaceEnemy();
		}
	}

	public void ApplyDebuff(BaseCharacter bc)
	{
		if (bc == null || bc.isDead || string.IsNullOrEmpty(debuff) || debuffDur <= 0)
			return;
		var dur = debuffDur * (owner != null ? owner.GetStat(HeroStatId.DebuffDurRate, 1f) : 1f);
		switch (debuff)
		{
			case "freeze":
				bc.curFrozenDur = Mathf.Max(bc.curFrozenDur, dur);
				break;
			case "fear":
				bc.curFearDur = Mathf.Max(bc.curFearDur, dur);
				break;
			case "stun":
				bc.curStunDur = Mathf.Max(bc.curStunDur, dur);
				break;
		}
	}

	/// <summary>
	/// Plays the hit effect and sound at hitPos, or at the box when no position is given; a crit or
	/// a higher flyMult shakes the camera harder.
	/// </summary>
	public virtual void ShowHitEffect(BaseCharacter bc, Vector3 hitPos = default(Vector3), bool isCrit = false, float flyMult = 1, BasePet bp = null)
	{
		if (hitPos == default(Vector3))
			hitPos = bc != null ? bc.transform.position : (bp != null ? bp.transform.position : transform.position);
		if (effectHit != null)
		{
			effectHit.transform.position = hitPos;
			effectHit.gameObject.SetActive(true);
			effectHit.Play(true);
		}
		if (acHit != null && AudioManager.instance != null)
			AudioManager.instance.Play(acHit, true, hitPos);
		if ((isCrit || hitType == HitType.Heavy) && bc != null && CameraFollow.instance != null)
			CameraFollow.instance.ShakeCamera(0.1f * flyMult * (isCrit ? 2f : 1f), 0.1f);
	}

	/// <summary>
	/// Stops the box and its effects; a projectile is switched off after forcedTime, or fadeOutTime
	/// when none is given, which returns it to the pool. A melee box only stops.
	/// </summary>
	public virtual void FadeOut(float forcedTime = -1)
	{
		StopAttacking();
		currentAttackLifeTime = -1f;
		if (isMelee || isFading || !gameObject.activeInHierarchy)
			return;
		isFading = true;
		foreach (var ps in GetComponentsInChildren<ParticleSystem>())
		{
			if (ps != effectHit)
				ps.Stop(true);
		}
		StartCoroutine(_FadeOut(forcedTime >= 0 ? forcedTime : fadeOutTime));
	}

	IEnumerator _FadeOut(float time)
	{
		if (time > 0)
			yield return new WaitForSeconds(time);
		isFading = false;
		gameObject.SetActive(false);
	}
}
