/*
 * The rest of a fighter: its parts and settings, its state, and the frame loop that runs it.
 * Spawn reads health, mana and the three skill slots (and their True Form versions) from the
 * hero's stats and CONFIG_CHARACTERS. Update counts down cooldowns, debuffs and action timers,
 * regenerates health and mana, flies a knockdown out and gets the fighter up again, pulls a hooked
 * fighter, grows the charge multiplier, fires queued volley shots, and moves the fighter along its
 * dash and lane changes inside the map. Actions (melee and heavy attacks, dashes, lane changes,
 * the True Form, the Sonic Blast) check the fighter can act, set the animator and start a timer;
 * the animation events relayed by BaseCharEvent land hits and end actions early, and the timers
 * do the same when no event comes. TakeHit turns an attack box's damage into health lost, a
 * stagger or a knockdown.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using LitJson;
using UnityEngine;
using Random = UnityEngine.Random;

public partial class BaseCharacter
{
	#region STATIC
	public static string[] idleClipNames = new string[] { "IdleStay", "IdleFly" };
	public static string[] lightHitClipNames = new string[] { "GetHit0", "GetHit1", "GetHit2", "GetHit3", "GetHit4" };
	public static string[] dashClipNames = new string[] { "DashForward", "DashBackward", "DashUp", "DashDown" };
	/// <summary>
	/// Seconds a knocked down fighter lies on the ground before it gets up.
	/// </summary>
	public static float knockdownRecoverTime = 2.5f;
	public static Quaternion defaultHipRot = Quaternion.identity;
	public static Quaternion oriAnimChargeRot = Quaternion.identity;
	/// <summary>
	/// How far outside the camera a pet may be before the skills that need it are refused.
	/// </summary>
	public static Vector2 petOutsideCamOffset = new Vector2(1f, 1f);
	/// <summary>
	/// Counts for the debug FPS display: fighters' updates, their animator changes and their movement steps.
	/// </summary>
	public static int totalUpdateInvoke;
	public static int totalAnimUpdateInvoke;
	public static int totalMovementUpdated;

	const string heavyAttackId = "Heavy Attack";
	const string sonicBlastId = "Sonic Blast";
	#endregion

	#region PARTS
	[Header("PARTS")]
	public Animator animator;
	public Animator animatorCharge;
	public BoxCollider2D hitBox;
	public Transform modelContainer;
	public Transform bone_hip;
	public Transform animChargeContainer;
	public Transform scatterAimRot;
	public Transform mount_handLeft, mount_handRight, mount_bellyFront, mount_headOver;
	public Transform hardPoint_ulti;
	public AttackBox[] attackBoxes;
	public GameObject objWeapon;
	public GameObject teleportProjTarget;
	public BombTarget objBombTarget;
	public Hair hair;
	public ParticleSystem effectFocus;
	public ParticleSystem effectCarried;
	public ParticleSystem effectTrans;
	public ParticleSystem effectSonicBlast;
	public ParticleSystem[] effectSlashes;
	public AudioSource asFocus;
	public AudioClip acChargeUp;
	public AudioClip acWarningMana;
	public AudioClip acTrans;
	public AudioClip acSonicBlast;
	public AudioClip[] acGetHit;
	public AudioClip[] acGetHitHeavy;
	/// <summary>
	/// The opponent. A fighter prefab points it at itself until the match sets it.
	/// </summary>
	public BaseCharacter bcEnemy;
	#endregion

	#region SETTINGS
	[Header("SETTINGS")]
	public int teamId;
	public bool isPlayer;
	public bool canMove = true;
	public bool canShield = true;
	public bool canSkill0 = true;
	public bool canSkill1 = true;
	public bool canSkill2 = true;
	public bool isTransUnlocked = true;
	public bool isSonicBlastUnlocked = true;
	public bool isImmortal;
	public bool isProtected;
	public bool canBeHooked = true;
	public bool canBeDisruptedOnTrans;
	public bool canUltiOnlyOnce;
	public bool ignoreRangeRestriction;
	/// <summary>
	/// Read by the camera when the match chooses what to follow.
	/// </summary>
	public bool setCamTargetOnSpawn = true;
	public bool instantTracking = true;
	/// <summary>
	/// Share of the way the aim turns toward its target each frame while charging, and back to rest
	/// afterwards.
	/// </summary>
	public float trackingSpeed = 0.3f;
	public float trackingRecoverSpeed = 0.2f;
	/// <summary>
	/// 0 throws with the right hand, 1 with the left, anything else alternates.
	/// </summary>
	public int singleThrowHand = -1;
	public bool[] transSkillSlots = new bool[3];
	public bool[] forceEffectPreLaunch = new bool[3];
	public float[] delayOffFxPostLaunch = new float[3];
	public float manaPerMeleeHit = 5f;
	public float damageDealtMult = 1f;
	public float dashSpeed = 14f;
	public float changeHeightSpeed = 10f;
	public float hookPullSpeed = 12f;
	public float attackTime = 0.35f;
	public float attackHitDelay = 0.12f;
	public float attackRestTime = 0.25f;
	public float heavyAttackTime = 0.6f;
	public float heavyHitDelay = 0.3f;
	public float heavyAttackCooldown = 3f;
	public float heavyDamageMult = 2.5f;
	public float heavyFlyMult = 1.2f;
	public float getHitTime = 0.3f;
	public float knockdownRecoverAnimTime = 0.5f;
	public float protectTimeOnRecover = 1f;
	public float multiExcuseTime = 1f;
	/// <summary>
	/// Share of a blocked hit's damage that still goes through the focus shield.
	/// </summary>
	public float shieldDamageRate = 0.1f;
	public float transDuration = 15f;
	public float transformAnimTime = 1f;
	public float sonicBlastRadius = 3.5f;
	/// <summary>
	/// Share of the mana bar the Sonic Blast costs.
	/// </summary>
	public float sonicBlastManaCost = 0.5f;
	public float sonicBlastCooldown = 10f;
	public float sonicBlastTime = 0.5f;
	public float throwInterval = 0.15f;
	/// <summary>
	/// How long a skill that waits for its fire event waits before firing anyway.
	/// </summary>
	public float maxFireEventWait = 0.5f;
	/// <summary>
	/// Dealing this share of the enemy's health fills the True Form charge.
	/// </summary>
	public float ultiChargeHealthShare = 0.5f;
	#endregion

	#region STATE
	[NonSerialized] public HeroStats heroStats;
	[NonSerialized] public AIController myAI;
	[NonSerialized] public BasePet myPet;
	[NonSerialized] public SkillData skillDataSmall;
	[NonSerialized] public SkillProjectile skillMediumProjectile;
	[NonSerialized] public SkillProjectile current2ndBeam;
	[NonSerialized] public SkillProjectile carrier;
	[NonSerialized] public SkillProjectile currentBomb;
	[NonSerialized] public List<SkillProjectile> myProjectiles = new List<SkillProjectile>();
	[NonSerialized] public List<SkillProjectile> aliveProjectiles = new List<SkillProjectile>();
	[NonSerialized] public List<MediumCharge> mediumCharge = new List<MediumCharge>();
	[NonSerialized] public ParticleSystem effectTeleport;
	[NonSerialized] public AudioSource asChargeUp;
	[NonSerialized] public Transform hardPoint_throw, hardPoint_throw_T, hardPoint_kame, hardPoint_kame_T, hardPoint_bomb, hardPoint_bomb_T;
	[NonSerialized] public GameObject hookedToObject;
	[NonSerialized] public Action onHookEnds;
	[NonSerialized] public Action onGettingAttacked;
	[NonSerialized] public short[] spreads;

	[NonSerialized] public float maxHealth;
	[NonSerialized] public float maxMana;
	[NonSerialized] public float ultiCharge;

	[NonSerialized] public bool isDead;
	[NonSerialized] public bool isDeadKnockdownImmune;
	[NonSerialized] public int heightLevel;
	[NonSerialized] public bool isFlying;
	[NonSerialized] public bool isChangingHeight;
	[NonSerialized] public bool isDashing;
	[NonSerialized] public bool isCarried;
	[NonSerialized] public bool isOnTrans;
	[NonSerialized] public bool usedTransSkill;
	[NonSerialized] public float currentTransDur = -1f;
	[NonSerialized] public bool isDragonborn;
	[NonSerialized] public bool isBiohazard;
	[NonSerialized] public bool isElectrified;
	[NonSerialized] public bool isUsingMiniShield;
	[NonSerialized] public bool isChargingMedium;
	[NonSerialized] public bool isReleasingMedium;
	[NonSerialized] public bool isLackOfMana;
	[NonSerialized] public bool isAutoAim;
	[NonSerialized] public bool isBreakingFireFinishingTime;
	[NonSerialized] public bool queuedForTutFireSkill1;
	[NonSerialized] public int queuedMult;
	[NonSerialized] public int lastHandIndex;
	[NonSerialized] public int tmpSelectedSkillSLot;
	[NonSerialized] public float currentMediumChargeTime = -1f;
	[NonSerialized] public float mediumChargeMaxTime;
	[NonSerialized] public float currentFireFinishingTime;
	[NonSerialized] public float castTimeLasted;
	[NonSerialized] public float currentAttackRestTime;
	[NonSerialized] public int skill1totalUses, skill1maxCharges, skill1minCharges;
	[NonSerialized] public int skill2totalUses, skill2maxCharges, skill2minCharges;
	[NonSerialized] public int skill3totalUses, skill3maxCharges, skill3minCharges;

	[NonSerialized] public bool isKnockdownFlying;
	[NonSerialized] public bool knockdownFlyToLeft;
	[NonSerialized] public Vector3 knockdownOriPos;
	[NonSerialized] public float currentFallSpeed;
	[NonSerialized] public float currentKnockdownFlySpeed;
	[NonSerialized] public float currentKnockdownFlySpeedAdd;
	[NonSerialized] public float currentKnockdownRecoverTime = -1f;
	[NonSerialized] public bool knockdownQueued;
	[NonSerialized] public float knockdownQueuedFlyMult = 1f;

	[NonSerialized] public float currentCapturedDuration;
	[NonSerialized] public bool hookedByEnemy;
	[NonSerialized] public float hookEndDist = defaultHookEndDist;
	[NonSerialized] public float curFrozenDur;
	[NonSerialized] public float curFearDur;
	[NonSerialized] public float curStunDur;

	[NonSerialized] public Vector3 targetDashPos;
	[NonSerialized] public Vector3 targetFirePos;
	[NonSerialized] public Vector3 oriFirePos;

	const float defaultHookEndDist = 0.1f;

	private int _SelectedSkillSlot;
	private int _queuedSkillFireTimes = -1;
	private float _totalMedChargeMult;
	private Vector3 _bombTarget;
	private float _health;
	private float _mana;

	enum ActionKind
	{
		None,
		Attack,
		HeavyAttack,
		GetHit,
		Recover,
		Transform,
		SonicBlast
	}

	private bool isSpawned;
	private BaseCharEvent charEvent;
	private string lastPlayedState = "";
	private string[] skillIds = new string[3];
	private string[] skillIdsT = new string[3];
	private Dictionary<string, float> skillCooldowns = new Dictionary<string, float>();
	private ActionKind currentAction = ActionKind.None;
	private float currentActionTime = -1f;
	private ActionKind pendingMeleeHit = ActionKind.None;
	private float currentMeleeHitDelay = -1f;
	private bool dashAttackOnArrival;
	private int targetHeightLevel;
	private int comboIndex;
	private float currentProtectTime;
	private float currentMultiExcuseTime;
	private float currentThrowInterval;
	private float queuedFireWait;
	private bool wasUsingSkill;
	private Coroutine repeatSkillRoutine;
	#endregion

	#region PROPERTIES
	public float health
	{
		get { return _health; }
		set
		{
			_health = Mathf.Clamp(value, isImmortal && !isDead ? Mathf.Min(1f, maxHealth) : 0f, maxHealth);
			if (_health <= 0 && !isDead && isSpawned)
				Die();
		}
	}

	public float mana
	{
		get { return _mana; }
		set { _mana = Mathf.Clamp(value, 0f, maxMana); }
	}

	/// <summary>
	/// Knocked down while flying from the hit and while lying on the ground.
	/// </summary>
	public bool isKnockdown
	{
		get { return isKnockdownFlying || currentKnockdownRecoverTime > 0; }
	}

	public bool isStunned
	{
		get { return curStunDur > 0 || curFrozenDur > 0; }
	}

	/// <summary>
	/// Just after getting up from a knockdown the fighter may shield or use a skill whatever else
	/// holds it.
	/// </summary>
	public bool hasMultiExcuse
	{
		get { return currentMultiExcuseTime > 0; }
	}

	/// <summary>
	/// A carried or fallen fighter passes through walls.
	/// </summary>
	public bool isEthereal
	{
		get { return isCarried || isDead; }
	}

	/// <summary>
	/// Changing the slot loads its skill and builds its charge effects. While a skill charges, fires
	/// or has volley shots left, the slot stays as it is.
	/// </summary>
	public int SelectedSkillSlot
	{
		get { return _SelectedSkillSlot; }
		set
		{
			if (isChargingMedium || isReleasingMedium || remainingKiblastShots > 0)
				return;
			var sd = GetSkillDataAt(value);
			if (sd == null)
				return;
			_SelectedSkillSlot = value;
			skillDataSmall = sd;
			SetMediumChargeGroup(sd);
		}
	}

	/// <summary>
	/// Where the selected skill leaves from: the pet's or the transformed hard point when there is
	/// one, else the fighter's own mount (the throwing hand of the current shot, the belly for beams,
	/// over the head for bombs).
	/// </summary>
	public Transform currentHardPoint
	{
		get
		{
			var type = skillDataSmall != null ? skillDataSmall.type : "throw";
			Transform t = null;
			switch (type)
			{
				case "throw":
					t = Pick(hardPoint_throw_T, hardPoint_throw);
					if (t == null)
						t = singleThrowHand == 1 || singleThrowHand != 0 && lastHandIndex == 1 ? mount_handLeft : mount_handRight;
					break;
				case "kame":
					t = Pick(hardPoint_kame_T, hardPoint_kame);
					if (t == null)
						t = mount_bellyFront;
					break;
				case "bomb":
					t = Pick(hardPoint_bomb_T, hardPoint_bomb);
					if (t == null)
						t = mount_headOver;
					break;
				case "ulti":
					t = hardPoint_ulti;
					break;
				default:
					t = mount_handRight;
					break;
			}
			return t != null ? t : transform;
		}
	}

	Transform Pick(Transform transformed, Transform normal)
	{
		if (isOnTrans && transformed != null)
			return transformed;
		return normal;
	}

	/// <summary>
	/// The layer-0 clip the animator plays, or the last state this fighter played when the animator
	/// reports none.
	/// </summary>
	public string currentClipName
	{
		get
		{
			if (animator != null)
			{
				var clips = animator.GetCurrentAnimatorClipInfo(0);
				if (clips != null && clips.Length > 0 && clips[0].clip != null)
					return clips[0].clip.name;
			}
			return lastPlayedState;
		}
	}

	/// <summary>
	/// Rises by 10 for every full span between height0 and height2 the fighter flies above height0.
	/// </summary>
	float knockdownFlySpeed
	{
		get
		{
			var span = Mathf.Abs(GameManager.height2 - GameManager.height0);
			var extra = span > 0 ? Mathf.Abs(transform.position.y - GameManager.height0) / span : 0f;
			return 10f + 10f * extra;
		}
	}
	#endregion

	#region LIFECYCLE
	protected virtual void Awake()
	{
		charEvent = GetComponentInChildren<BaseCharEvent>(true);
		if (charEvent != null)
		{
			charEvent.onAttack += OnAnimAttack;
			charEvent.onFire += OnAnimFire;
			charEvent.onFireSkillFinish += OnAnimFireSkillFinish;
			charEvent.onFinish1Throw += OnAnimFinish1Throw;
			charEvent.onFinishKameFire += OnAnimFinishKameFire;
			charEvent.onLaunchBombFinish += OnAnimLaunchBombFinish;
			charEvent.onForceFireSkill += OnAnimForceFireSkill;
			charEvent.onBlockEnd += OnAnimBlockEnd;
			charEvent.onKnockdownEnd += OnAnimKnockdownEnd;
			charEvent.onStartEffectSlash += OnAnimStartEffectSlash;
			charEvent.onFinishEffectSlash += OnAnimFinishEffectSlash;
			charEvent.onStopBeamFollow += OnAnimStopBeamFollow;
		}
		if (attackBoxes != null)
		{
			for (var i = 0; i < attackBoxes.Length; i++)
			{
				if (attackBoxes[i] != null)
					attackBoxes[i].owner = this;
			}
		}
		myPet = GetComponentInChildren<BasePet>(true);
		if (myPet != null)
			myPet.petOwner = this;
		if (objBombTarget != null)
			objBombTarget.Hide();
		if (teleportProjTarget != null)
			teleportProjTarget.SetActive(false);
	}

	protected virtual void Start()
	{
		targetDashPos = transform.position;
		targetFirePos = transform.position;
		if (animChargeContainer != null)
			animChargeContainer.localRotation = oriAnimChargeRot;
		// The pet comes in the fighter's prefab but flies on its own beside it (PetAI), facing by
		// its own scale, so it leaves the fighter, whose facing flips everything under it.
		if (myPet != null)
			myPet.transform.SetParent(null, true);
	}

	/// <summary>
	/// A pet that left its fighter goes with it (a tag team's fallen hero).
	/// </summary>
	protected virtual void OnDestroy()
	{
		if (myPet != null)
			Destroy(myPet.gameObject);
	}

	/// <summary>
	/// Readies the fighter for a match from heroStats: full health and mana, its three skills (and
	/// their True Form versions), standing on the lowest lane facing its enemy. The player's skills,
	/// True Form and Sonic Blast are open as far as the save has unlocked them.
	/// </summary>
	public virtual void Spawn()
	{
		isSpawned = true;
		isDead = false;
		isDeadKnockdownImmune = false;
		LoadSkills();
		if (isPlayer)
			LoadUnlocks();
		maxHealth = GetStat(HeroStatId.Health, 1f);
		maxMana = GetStat(HeroStatId.Mana, 0f);
		_health = maxHealth;
		_mana = maxMana;
		ultiCharge = 0;
		skillCooldowns.Clear();
		isOnTrans = false;
		usedTransSkill = false;
		currentTransDur = -1f;
		isDragonborn = isBiohazard = isElectrified = false;
		isKnockdownFlying = false;
		currentKnockdownRecoverTime = -1f;
		knockdownQueued = false;
		hookedByEnemy = false;
		hookedToObject = null;
		currentCapturedDuration = 0;
		curFrozenDur = curFearDur = curStunDur = 0;
		currentProtectTime = 0;
		currentMultiExcuseTime = 0;
		currentAttackRestTime = 0;
		currentMediumChargeTime = -1f;
		remainingKiblastShots = -1;
		heightLevel = 0;
		isFlying = false;
		isChangingHeight = false;
		isDashing = false;
		transform.position = new Vector3(transform.position.x, LaneY(0), transform.position.z);
		targetDashPos = transform.position;
		if (hitBox != null)
			hitBox.enabled = true;
		SelectedSkillSlot = 0;
		tmpSelectedSkillSLot = 0;
		if (bcEnemy != null && bcEnemy != this)
			targetFirePos = bcEnemy.transform.position;
		SetAnimatorBool("isDead", false);
		SetAnimatorBool("isKnockdown", false);
		SetAnimatorBool("isOnTrans", false);
		RefreshAnimLayerWeight();
		if (myPet != null)
		{
			myPet.petOwner = this;
			myPet.isDead = false;
			myPet.Spawn();
		}
		SetIdle();
	}

	/// <summary>
	/// Slot i uses CONFIG_CHARACTERS[heroId]["skill_" + (i + 1)]["id"], and "idT" in True Form;
	/// a slot with an idT changes in True Form.
	/// </summary>
	void LoadSkills()
	{
		if (heroStats == null || ConfigManager.CONFIG_CHARACTERS == null || !ConfigManager.CONFIG_CHARACTERS.ContainsKey(heroStats.heroId))
			return;
		var hero = ConfigManager.CONFIG_CHARACTERS[heroStats.heroId];
		for (var i = 0; i < skillIds.Length; i++)
		{
			var key = "skill_" + (i + 1);
			skillIds[i] = null;
			skillIdsT[i] = null;
			if (!hero.ContainsKey(key) || !hero[key].IsObject)
				continue;
			if (hero[key].ContainsKey("id"))
				skillIds[i] = hero[key]["id"].ToString();
			if (hero[key].ContainsKey("idT"))
				skillIdsT[i] = hero[key]["idT"].ToString();
			if (i < transSkillSlots.Length && !string.IsNullOrEmpty(skillIdsT[i]))
				transSkillSlots[i] = true;
		}
	}

	/// <summary>
	/// DATA_GAMESAVE["bosses"][heroId]: "unlockSkill" (one flag per slot), "isTransUnlocked" and
	/// "isSonicBlastUnlocked".
	/// </summary>
	void LoadUnlocks()
	{
		if (heroStats == null || ConfigManager.DATA_GAMESAVE == null || !ConfigManager.DATA_GAMESAVE.ContainsKey("bosses"))
			return;
		var bosses = ConfigManager.DATA_GAMESAVE["bosses"];
		if (!bosses.IsObject || !bosses.ContainsKey(heroStats.heroId))
			return;
		var boss = bosses[heroStats.heroId];
		if (boss.ContainsKey("unlockSkill"))
		{
			var unlocks = boss["unlockSkill"];
			canSkill0 = unlocks.Count > 0 && unlocks[0].ToBool();
			canSkill1 = unlocks.Count > 1 && unlocks[1].ToBool();
			canSkill2 = unlocks.Count > 2 && unlocks[2].ToBool();
		}
		if (boss.ContainsKey("isTransUnlocked"))
			isTransUnlocked = boss["isTransUnlocked"].ToBool();
		if (boss.ContainsKey("isSonicBlastUnlocked"))
			isSonicBlastUnlocked = boss["isSonicBlastUnlocked"].ToBool();
	}

	protected virtual void Update()
	{
		totalUpdateInvoke++;
		if (!isSpawned)
			return;
		var dt = Time.deltaTime;
		UpdateTimers(dt);
		UpdateKnockdown(dt);
		KeepInsideMap();
		if (isDead)
			return;
		_health = Mathf.Min(maxHealth, _health + GetStat(HeroStatId.GenHPPerSec, 0f) * dt);
		mana += GetStat(HeroStatId.GenMPPerSec, 0f) * dt;
		UpdateHook(dt);
		UpdateCharging(dt);
		UpdateAction(dt);
		UpdateVolley(dt);
		UpdateMovement(dt);
		UpdateShieldBoxes();
		UpdateSkillEnd();
	}

	/// <summary>
	/// A push from the enemy's body may not carry the fighter past the map's edge.
	/// </summary>
	void KeepInsideMap()
	{
		var pos = transform.position;
		var x = Mathf.Clamp(pos.x, -GameManager.mapWidth / 2f, GameManager.mapWidth / 2f);
		if (x != pos.x)
			transform.position = new Vector3(x, pos.y, pos.z);
	}

	void UpdateTimers(float dt)
	{
		if (skillCooldowns.Count > 0)
		{
			foreach (var id in new List<string>(skillCooldowns.Keys))
			{
				var left = skillCooldowns[id] - dt;
				if (left <= 0)
					skillCooldowns.Remove(id);
				else
					skillCooldowns[id] = left;
			}
		}
		if (currentAttackRestTime > 0)
			currentAttackRestTime -= dt;
		if (curFrozenDur > 0)
			curFrozenDur -= dt;
		if (curFearDur > 0)
			curFearDur -= dt;
		if (curStunDur > 0)
			curStunDur -= dt;
		if (currentCapturedDuration > 0)
			currentCapturedDuration -= dt;
		if (currentProtectTime > 0)
			currentProtectTime -= dt;
		if (currentMultiExcuseTime > 0)
			currentMultiExcuseTime -= dt;
		if (isReleasingMedium)
			castTimeLasted += dt;
		if (isOnTrans && currentTransDur > 0)
		{
			currentTransDur -= dt;
			if (currentTransDur <= 0)
				DoTransformation(true);
		}
	}
	#endregion

	#region STATS
	/// <summary>
	/// The fighter's final stat, or def when it has no stats or the stat is not above zero.
	/// </summary>
	public float GetStat(HeroStatId id, float def)
	{
		if (heroStats == null || heroStats.finalStats == null)
			return def;
		float v;
		if (heroStats.finalStats.TryGetValue(id, out v) && v > 0)
			return v;
		return def;
	}

	public void AddMana(float amount)
	{
		mana += amount;
		if (amount > 0 && isLackOfMana)
			isLackOfMana = false;
	}

	public void ShowWarningMana()
	{
		isLackOfMana = true;
		if (isPlayer)
			PlaySound(acWarningMana);
	}

	/// <summary>
	/// Fills the True Form charge, scaled by the UltiChargeRate stat; a full charge is 1.
	/// </summary>
	public void AddUltiCharge(float share)
	{
		if (isOnTrans || !isTransUnlocked || share <= 0)
			return;
		ultiCharge = Mathf.Clamp01(ultiCharge + share / Mathf.Max(0.01f, ultiChargeHealthShare) * GetStat(HeroStatId.UltiChargeRate, 1f));
	}

	public void AddSkillCooldown(string id, float cooldown)
	{
		if (string.IsNullOrEmpty(id))
			return;
		if (cooldown <= 0)
			skillCooldowns.Remove(id);
		else
			skillCooldowns[id] = cooldown;
	}

	/// <summary>
	/// True while the skill's cooldown runs; with showWarning the player hears the warning sound.
	/// </summary>
	public bool CheckSkillCoolingDown(string id, bool showWarning = false)
	{
		float left;
		if (id != null && skillCooldowns.TryGetValue(id, out left) && left > 0)
		{
			if (showWarning && isPlayer)
				PlaySound(acWarningMana);
			return true;
		}
		return false;
	}

	/// <summary>
	/// In True Form a slot that changes uses its True Form skill unless noT asks for the normal one.
	/// </summary>
	public string GetSkillIdAt(int sIndex, bool noT = false)
	{
		if (sIndex < 0 || sIndex >= skillIds.Length)
			return null;
		if (!noT && isOnTrans && sIndex < transSkillSlots.Length && transSkillSlots[sIndex] && !string.IsNullOrEmpty(skillIdsT[sIndex]))
			return skillIdsT[sIndex];
		return skillIds[sIndex];
	}

	public SkillData GetSkillDataAt(int sIndex, bool noT = false)
	{
		var id = GetSkillIdAt(sIndex, noT);
		if (string.IsNullOrEmpty(id) || ConfigManager.CONFIG_SmallSkillData == null || !ConfigManager.CONFIG_SmallSkillData.ContainsKey(id))
			return null;
		return ConfigManager.CONFIG_SmallSkillData[id];
	}

	/// <summary>
	/// Blocked while dead, captured, hooked, carried, frozen, afraid or transforming, and with
	/// checkKnockdown also while knocked down.
	/// </summary>
	public bool isControlBlocked(bool checkKnockdown = true)
	{
		if (isDead || currentCapturedDuration > 0 || hookedByEnemy || isCarried || curFrozenDur > 0 || curFearDur > 0)
			return true;
		if (checkKnockdown && isKnockdown)
			return true;
		return currentAction == ActionKind.Transform;
	}

	/// <summary>
	/// Whether the fighter may start a move or an attack now.
	/// </summary>
	bool CanAct()
	{
		return isSpawned && !isDead && !isKnockdown && !isStunned && !isControlBlocked() && !isChargingMedium && !isReleasingMedium;
	}
	#endregion

	#region ANIMATOR
	/// <summary>
	/// Each call also goes to the pet, whose own lists decide what it follows.
	/// </summary>
	public void PlayAnimatorState(string name)
	{
		lastPlayedState = name;
		totalAnimUpdateInvoke++;
		if (animator != null)
			animator.Play(name);
		if (myPet != null)
			myPet.PlayAnimatorState(name);
	}

	public void SetAnimatorTrigger(string name)
	{
		totalAnimUpdateInvoke++;
		if (animator != null)
			animator.SetTrigger(name);
		if (myPet != null)
			myPet.SetAnimatorTrigger(name);
	}

	public void ResetAnimatorTrigger(string name)
	{
		totalAnimUpdateInvoke++;
		if (animator != null)
			animator.ResetTrigger(name);
		if (myPet != null)
			myPet.ResetAnimatorTrigger(name);
	}

	public void SetAnimatorBool(string name, bool val)
	{
		totalAnimUpdateInvoke++;
		if (animator != null)
			animator.SetBool(name, val);
		if (myPet != null)
			myPet.SetAnimatorBool(name, val);
	}

	public void SetAnimatorInteger(string name, int val)
	{
		totalAnimUpdateInvoke++;
		if (animator != null)
			animator.SetInteger(name, val);
		if (myPet != null)
			myPet.SetAnimatorInteger(name, val);
	}

	/// <summary>
	/// Layer 1 holds the True Form look.
	/// </summary>
	protected virtual void RefreshAnimLayerWeight()
	{
		if (animator != null && animator.layerCount > 1)
			animator.SetLayerWeight(1, isOnTrans ? 1 : 0);
		if (myPet != null)
			myPet.RefreshAnimLayerWeight();
	}

	void PlaySound(AudioClip clip)
	{
		if (clip != null && AudioManager.instance != null)
			AudioManager.instance.Play(clip, true, transform.position);
	}

	void PlayRandomSound(AudioClip[] clips)
	{
		if (clips != null && clips.Length > 0)
			PlaySound(clips[Random.Range(0, clips.Length)]);
	}

	public void PlayGetHitHeavyVoice()
	{
		PlayRandomSound(acGetHitHeavy);
	}
	#endregion

	#region ACTIONS
	void StartAction(ActionKind kind, float time)
	{
		currentAction = kind;
		currentActionTime = time;
	}

	void EndAction()
	{
		currentAction = ActionKind.None;
		currentActionTime = -1f;
		if (!isDead && !isKnockdown && !isDashing && !isChangingHeight && !hookedByEnemy && !isCarried && !IsUsingSkill())
			SetIdle();
	}

	bool IsUsingSkill()
	{
		return isChargingMedium || isReleasingMedium || currentFireFinishingTime > 0 || remainingKiblastShots > 0 || queuedMult > 0;
	}

	void UpdateAction(float dt)
	{
		if (currentMeleeHitDelay > 0)
		{
			currentMeleeHitDelay -= dt;
			if (currentMeleeHitDelay <= 0)
				LandMeleeHit();
		}
		if (currentActionTime > 0)
		{
			currentActionTime -= dt;
			if (currentActionTime <= 0)
				EndAction();
		}
		if (currentFireFinishingTime > 0)
		{
			currentFireFinishingTime -= dt;
			if (currentFireFinishingTime <= 0)
			{
				currentFireFinishingTime = 0;
				SetAnimatorTrigger("FireSkillDone");
			}
		}
		// A skill that waits for its fire event fires anyway when no event comes in time.
		if (queuedMult > 0)
		{
			queuedFireWait += dt;
			if (queuedFireWait >= maxFireEventWait)
				OnAnimFire(-1);
		}
		else
			queuedFireWait = 0;
	}

	/// <summary>
	/// Once a skill has fully played out (charge, release, beam and volley), the fighter goes back
	/// to idle.
	/// </summary>
	void UpdateSkillEnd()
	{
		var isUsing = IsUsingSkill();
		if (wasUsingSkill && !isUsing && currentAction == ActionKind.None && !isDashing && !isChangingHeight && !isKnockdown && !hookedByEnemy && !isCarried)
			SetIdle();
		wasUsingSkill = isUsing;
	}

	public void SetIdle()
	{
		currentAction = ActionKind.None;
		currentActionTime = -1f;
		if (isDead || isKnockdown)
			return;
		isDashing = false;
		dashAttackOnArrival = false;
		targetDashPos = transform.position;
		PlayAnimatorState(isFlying ? "IdleFly" : "IdleStay");
		FaceEnemy();
		if (myPet != null)
			myPet.onIdle();
	}

	/// <summary>
	/// Cancels whatever the fighter is doing: a charge or a release in progress, queued volley shots,
	/// a beam still firing, a pending hit and any movement; with isIdle it then stands idle.
	/// </summary>
	public void StopAllActions(bool isIdle = true)
	{
		if (isChargingMedium || isReleasingMedium || currentMediumChargeTime >= 0)
			CancelCharging();
		BreakFireFinishing();
		if (remainingKiblastShots > 0)
			remainingKiblastShots = -1;
		queuedMult = 0;
		pendingMeleeHit = ActionKind.None;
		currentMeleeHitDelay = -1f;
		currentAction = ActionKind.None;
		currentActionTime = -1f;
		StopMeleeBoxes();
		if (isUsingMiniShield)
			StopUsingMiniShield();
		isDashing = false;
		dashAttackOnArrival = false;
		targetDashPos = transform.position;
		if (isIdle)
			SetIdle();
	}

	void CancelCharging()
	{
		var wasCharging = isChargingMedium;
		isChargingMedium = false;
		isReleasingMedium = false;
		currentMediumChargeTime = -1f;
		foreach (var charge in mediumCharge)
		{
			if (charge != null)
				charge.StopCharging();
		}
		if (asChargeUp != null && AudioManager.instance != null)
			AudioManager.instance.FadeOut(asChargeUp);
		asChargeUp = null;
		if (_totalMedChargeMult != 0 && skillDataSmall != null && GameManager.instance != null)
			totalMedChargeMult = 0;
		_totalMedChargeMult = 0;
		if (hair != null)
			hair.SetCharging(false);
		if (objBombTarget != null && skillDataSmall != null && skillDataSmall.type == "bomb")
			objBombTarget.Hide();
		if (teleportProjTarget != null)
			teleportProjTarget.SetActive(false);
		if (skillMediumProjectile != null)
		{
			skillMediumProjectile.FadeOut(0);
			skillMediumProjectile = null;
		}
		if (wasCharging)
			SetAnimatorTrigger("CancelCharging");
	}

	/// <summary>
	/// Ends a beam's finishing time early; its projectile sees the flag and times out.
	/// </summary>
	void BreakFireFinishing()
	{
		if (currentFireFinishingTime > 0)
		{
			currentFireFinishingTime = 0;
			isBreakingFireFinishingTime = true;
		}
	}

	public void StopAllMovements()
	{
		isDashing = false;
		dashAttackOnArrival = false;
		targetDashPos = transform.position;
		if (isChangingHeight)
		{
			isChangingHeight = false;
			heightLevel = GetClosestHeightLevel(transform.position.y);
			isFlying = heightLevel > 0;
		}
	}

	void StopMeleeBoxes()
	{
		if (attackBoxes == null)
			return;
		for (var i = 0; i < attackBoxes.Length; i++)
		{
			if (attackBoxes[i] != null && attackBoxes[i].abType == AttackBoxType.Melee)
				attackBoxes[i].FadeOut();
		}
	}

	/// <summary>
	/// A positive x scale faces left.
	/// </summary>
	public void FaceEnemy()
	{
		if (bcEnemy == null || bcEnemy == this || isKnockdownFlying)
			return;
		var dx = bcEnemy.transform.position.x - transform.position.x;
		if (Mathf.Abs(dx) < 0.001f)
			return;
		var sx = Mathf.Abs(transform.localScale.x);
		transform.localScale = new Vector3(dx < 0 ? sx : -sx, transform.localScale.y, transform.localScale.z);
	}

	public void ResetModelRotation()
	{
		if (modelContainer != null)
			modelContainer.localRotation = Quaternion.identity;
	}

	/// <summary>
	/// Melee attack: the fighter turns to its enemy and swings; the hit lands on the clip's OnAttack
	/// event or after attackHitDelay, whichever comes first, and the next swing waits attackRestTime.
	/// Swings within the combo continue the combo index.
	/// </summary>
	public virtual void Attack()
	{
		if (!CanAct() || currentAttackRestTime > 0 || currentAction == ActionKind.HeavyAttack)
			return;
		if (isUsingMiniShield)
			StopUsingMiniShield();
		BreakFireFinishing();
		StopAllMovements();
		FaceEnemy();
		comboIndex = currentAction == ActionKind.Attack ? (comboIndex + 1) % 3 : 0;
		SetAnimatorInteger("AttackIndex", comboIndex);
		SetAnimatorTrigger("Attack");
		PlayAnimatorState("Attack");
		currentAttackRestTime = attackRestTime;
		StartAction(ActionKind.Attack, attackTime);
		pendingMeleeHit = ActionKind.Attack;
		currentMeleeHitDelay = attackHitDelay;
	}

	/// <summary>
	/// Heavy attack: on its own it first snaps to the enemy and starts the "Heavy Attack" cooldown;
	/// as an automatic follow-up (isAuto) it does neither. Its hit knocks down.
	/// </summary>
	public void UseHeavyAttack(bool isAuto = false)
	{
		if (!CanAct())
			return;
		if (!isAuto)
		{
			if (CheckSkillCoolingDown(heavyAttackId, true))
				return;
			AddSkillCooldown(heavyAttackId, heavyAttackCooldown);
			if (bcEnemy != null && bcEnemy != this && !bcEnemy.isDead && Mathf.Abs(bcEnemy.transform.position.x - transform.position.x) <= GameManager.maxCharDistance)
				SnapMeleeToEnemy(true, false);
		}
		if (isUsingMiniShield)
			StopUsingMiniShield();
		BreakFireFinishing();
		StopAllMovements();
		FaceEnemy();
		SetAnimatorTrigger("HeavyAttack");
		PlayAnimatorState("HeavyAttack");
		currentAttackRestTime = heavyAttackTime;
		StartAction(ActionKind.HeavyAttack, heavyAttackTime);
		pendingMeleeHit = ActionKind.HeavyAttack;
		currentMeleeHitDelay = heavyHitDelay;
	}

	/// <summary>
	/// Switches on the melee boxes for the pending swing, with the BaseMeleeDamage stat as their
	/// damage when the hero has one.
	/// </summary>
	void LandMeleeHit()
	{
		var kind = pendingMeleeHit;
		pendingMeleeHit = ActionKind.None;
		currentMeleeHitDelay = -1f;
		if (kind == ActionKind.None || isDead || isKnockdown || attackBoxes == null)
			return;
		var isHeavy = kind == ActionKind.HeavyAttack;
		for (var i = 0; i < attackBoxes.Length; i++)
		{
			var ab = attackBoxes[i];
			if (ab == null || ab.abType != AttackBoxType.Melee)
				continue;
			ab.owner = this;
			ab.damage = GetStat(HeroStatId.BaseMeleeDamage, ab.damage);
			ab.hitType = isHeavy ? AttackBox.HitType.Heavy : AttackBox.HitType.Light;
			ab.flyMult = isHeavy ? heavyFlyMult : 1f;
			ab.SetMult(isHeavy ? heavyDamageMult : 1f, heavyDamageMult);
			ab.Attack(false);
		}
	}

	/// <summary>
	/// Moves the fighter to arm's length of its enemy on the side it stands, on the enemy's lane
	/// unless restorePrevChar keeps its own; anim plays the forward dash.
	/// </summary>
	public void SnapMeleeToEnemy(bool anim = false, bool restorePrevChar = false)
	{
		if (bcEnemy == null || bcEnemy == this)
			return;
		var side = transform.position.x <= bcEnemy.transform.position.x ? -1f : 1f;
		var gap = (bcEnemy.hitBox != null ? Mathf.Abs(bcEnemy.hitBox.size.x * bcEnemy.transform.lossyScale.x) / 2f : 0.5f)
			+ (hitBox != null ? Mathf.Abs(hitBox.size.x * transform.lossyScale.x) / 2f : 0.5f) + 0.1f;
		// An enemy at the map's edge is met from the side that has room.
		if (Mathf.Abs(bcEnemy.transform.position.x + side * gap) > GameManager.mapWidth / 2f)
			side = -side;
		var x = Mathf.Clamp(bcEnemy.transform.position.x + side * gap, -GameManager.mapWidth / 2f, GameManager.mapWidth / 2f);
		var y = transform.position.y;
		if (!restorePrevChar && !bcEnemy.isKnockdown)
		{
			heightLevel = bcEnemy.heightLevel;
			isFlying = heightLevel > 0;
			y = LaneY(heightLevel);
		}
		isChangingHeight = false;
		isDashing = false;
		transform.position = new Vector3(x, y, transform.position.z);
		targetDashPos = transform.position;
		FaceEnemy();
		if (anim)
		{
			SetAnimatorTrigger("DashForward");
			PlayAnimatorState("DashForward");
		}
	}

	/// <summary>
	/// Dashes sideways to pos (kept inside the map and within maxCharDistance of the enemy);
	/// isInstant puts the fighter there at once, and attackOnArrival swings when it gets there.
	/// </summary>
	public void DashTo(Vector3 pos, bool isInstant = false, bool attackOnArrival = false)
	{
		if (!canMove || !CanAct() || isChangingHeight || remainingKiblastShots > 0)
			return;
		if (isUsingMiniShield)
			StopUsingMiniShield();
		BreakFireFinishing();
		var x = ClampX(pos.x);
		targetDashPos = new Vector3(x, transform.position.y, transform.position.z);
		if (isInstant || Mathf.Abs(x - transform.position.x) < 0.01f)
		{
			transform.position = targetDashPos;
			isDashing = false;
			if (attackOnArrival)
				Attack();
			return;
		}
		isDashing = true;
		dashAttackOnArrival = attackOnArrival;
		FaceEnemy();
		// Facing left is a positive x scale, so moving left while facing left is forward.
		var forward = (x < transform.position.x) == (transform.localScale.x > 0);
		var state = forward ? "DashForward" : "DashBackward";
		SetAnimatorTrigger(state);
		PlayAnimatorState(state);
	}

	/// <summary>
	/// Changes to lane level (0 the ground, 2 the highest).
	/// </summary>
	public void ToZone(int level)
	{
		if (GameManager.heights == null || level < 0 || level >= GameManager.heights.Length)
			return;
		if (level == heightLevel && !isChangingHeight)
			return;
		if (!canMove || !CanAct() || remainingKiblastShots > 0)
			return;
		if (isUsingMiniShield)
			StopUsingMiniShield();
		BreakFireFinishing();
		isDashing = false;
		targetDashPos = transform.position;
		targetHeightLevel = level;
		isChangingHeight = true;
		if (level > 0)
			isFlying = true;
		var state = LaneY(level) > transform.position.y ? "DashUp" : "DashDown";
		SetAnimatorTrigger(state);
		PlayAnimatorState(state);
	}

	/// <summary>
	/// Settles on the closest lane, at once with isInstant, else by flying there.
	/// </summary>
	public void SnapToClosestHeight(bool isInstant = false)
	{
		var level = GetClosestHeightLevel(transform.position.y);
		if (isInstant)
		{
			heightLevel = level;
			isChangingHeight = false;
			isFlying = level > 0;
			transform.position = new Vector3(transform.position.x, LaneY(level), transform.position.z);
			targetDashPos = transform.position;
		}
		else
		{
			targetHeightLevel = level;
			isChangingHeight = true;
		}
	}

	int GetClosestHeightLevel(float y)
	{
		var heights = GameManager.heights;
		if (heights == null || heights.Length == 0)
			return 0;
		var best = 0;
		for (var i = 1; i < heights.Length; i++)
		{
			if (Mathf.Abs(heights[i] - y) < Mathf.Abs(heights[best] - y))
				best = i;
		}
		return best;
	}

	float LaneY(int level)
	{
		var heights = GameManager.heights;
		if (heights == null || heights.Length == 0)
			return transform.position.y;
		return heights[Mathf.Clamp(level, 0, heights.Length - 1)];
	}

	/// <summary>
	/// Inside the map, and unless the range does not apply, within maxCharDistance of the enemy.
	/// </summary>
	float ClampX(float x)
	{
		x = Mathf.Clamp(x, -GameManager.mapWidth / 2f, GameManager.mapWidth / 2f);
		if (!ignoreRangeRestriction && bcEnemy != null && bcEnemy != this && !bcEnemy.isDead && GameManager.maxCharDistance > 0)
		{
			var ex = bcEnemy.transform.position.x;
			x = Mathf.Clamp(x, ex - GameManager.maxCharDistance, ex + GameManager.maxCharDistance);
		}
		return x;
	}

	void UpdateMovement(float dt)
	{
		if (isKnockdown || isCarried || hookedByEnemy)
			return;
		totalMovementUpdated++;
		var pos = transform.position;
		var speedMult = GetStat(HeroStatId.MoveSpeed, 1f);
		if (isChangingHeight)
		{
			var ty = LaneY(targetHeightLevel);
			pos.y = Mathf.MoveTowards(pos.y, ty, changeHeightSpeed * speedMult * dt);
			if (Mathf.Abs(pos.y - ty) < 0.001f)
			{
				pos.y = ty;
				isChangingHeight = false;
				heightLevel = targetHeightLevel;
				isFlying = heightLevel > 0;
				transform.position = pos;
				targetDashPos.y = pos.y;
				if (currentAction == ActionKind.None && !IsUsingSkill())
					SetIdle();
				return;
			}
		}
		else
		{
			// A fighter off its lane (after a fall or a stopped lane change) glides back onto it.
			var ty = LaneY(heightLevel);
			if (Mathf.Abs(pos.y - ty) > 0.001f)
				pos.y = Mathf.MoveTowards(pos.y, ty, changeHeightSpeed * dt);
		}
		if (isDashing)
		{
			pos.x = Mathf.MoveTowards(pos.x, targetDashPos.x, dashSpeed * speedMult * dt);
			if (Mathf.Abs(pos.x - targetDashPos.x) < 0.01f)
			{
				pos.x = targetDashPos.x;
				isDashing = false;
				transform.position = pos;
				SetAnimatorTrigger("dashFinish");
				if (dashAttackOnArrival)
				{
					dashAttackOnArrival = false;
					Attack();
				}
				else if (currentAction == ActionKind.None && !IsUsingSkill())
					SetIdle();
				return;
			}
		}
		pos.x = Mathf.Clamp(pos.x, -GameManager.mapWidth / 2f, GameManager.mapWidth / 2f);
		transform.position = pos;
	}
	#endregion

	#region CHARGING
	void UpdateCharging(float dt)
	{
		if (isChargingMedium && skillDataSmall != null)
		{
			currentMediumChargeTime += dt;
			var mult = Mathf.Min(1f + currentMediumChargeTime * skillDataSmall.multPerSec, skillDataSmall.maxMult);
			if (Mathf.Floor(mult) != _totalMedChargeMult)
				totalMedChargeMult = mult;
			TrackMedium();
		}
		else if (!isReleasingMedium && animChargeContainer != null)
		{
			animChargeContainer.localRotation = Quaternion.Slerp(animChargeContainer.localRotation, oriAnimChargeRot, trackingRecoverSpeed);
		}
	}

	/// <summary>
	/// Takes the aim from targetFirePos (kept inside the map) into oriFirePos, puts a bomb's target
	/// on the ground under it, and turns the charge container toward it, at once with
	/// instantTracking, else by trackingSpeed of the way.
	/// </summary>
	public void TrackMedium()
	{
		var target = targetFirePos;
		target.x = Mathf.Clamp(target.x, -GameManager.mapWidth / 2f, GameManager.mapWidth / 2f);
		target.z = 0;
		oriFirePos = target;
		if (skillDataSmall != null && skillDataSmall.type == "bomb")
			bombTarget = new Vector3(oriFirePos.x, ConfigManager.groundY, 0);
		if (animChargeContainer == null)
			return;
		var dir = oriFirePos - currentHardPoint.position;
		dir.z = 0;
		if (dir.sqrMagnitude < 0.0001f)
			return;
		var rot = Quaternion.LookRotation(dir.normalized);
		animChargeContainer.rotation = instantTracking ? rot : Quaternion.Slerp(animChargeContainer.rotation, rot, trackingSpeed);
		if (scatterAimRot != null)
			scatterAimRot.rotation = animChargeContainer.rotation;
	}

	/// <summary>
	/// Fires the next queued volley shot once the previous one is out, when the throw clip reports
	/// its end or after throwInterval.
	/// </summary>
	void UpdateVolley(float dt)
	{
		if (remainingKiblastShots > 0 && !isReleasingMedium && !isKnockdown)
		{
			currentThrowInterval -= dt;
			if (currentThrowInterval <= 0)
				FireNextVolleyShot();
		}
		else
			currentThrowInterval = throwInterval;
	}

	void FireNextVolleyShot()
	{
		currentThrowInterval = throwInterval;
		ReleaseMedium(isAutoAim);
		if (remainingKiblastShots <= 0)
			queuedForTutFireSkill1 = false;
	}
	#endregion

	#region HIT
	/// <summary>
	/// Takes an attack box's hit. The damage grows with the attacker's Melee or Spell stat, the
	/// global damage multiplier, its damage dealt multiplier and a crit (forced by the box or rolled
	/// from CritRate, times CritMult), and shrinks with this fighter's Armor or Resist, a share
	/// of the damage taken off (as ConfigManager.ApplyResistOnSpell does). A focus shield facing the attacker lets shieldDamageRate through; a heavy hit
	/// breaks it. A heavy or queued knockdown hit knocks down, other hits stagger, unless
	/// canKnockdown is off. Returns the health lost.
	/// </summary>
	public float TakeHit(float damage, AttackBox sourceAB, Vector3 hitPos, bool canKnockdown = true, bool showEffect = true)
	{
		if (!isSpawned || isDead || isProtected || currentProtectTime > 0 || sourceAB == null)
			return 0;
		var attacker = sourceAB.owner;
		if (onGettingAttacked != null)
			onGettingAttacked();
		var isMeleeHit = sourceAB.isMelee;
		var mult = 1f;
		var isCrit = false;
		if (attacker != null)
		{
			mult *= attacker.GetStat(isMeleeHit ? HeroStatId.Melee : HeroStatId.Spell, 1f) * attacker.damageDealtMult;
			isCrit = sourceAB.isForceCrit || Random.value < attacker.GetStat(HeroStatId.CritRate, 0f);
			if (isCrit)
				mult *= sourceAB.isForceCrit ? sourceAB.frcCritMult : attacker.GetStat(HeroStatId.CritMult, 1f);
		}
		if (ConfigManager.globalDamageMult > 0)
			mult *= ConfigManager.globalDamageMult;
		var defence = GetStat(isMeleeHit ? HeroStatId.Armor : HeroStatId.Resist, 0f);
		var finalDamage = damage * mult * (1f - Mathf.Clamp01(defence));

		var sourceX = isMeleeHit && attacker != null ? attacker.transform.position.x : sourceAB.transform.position.x;
		var fromLeft = sourceX < transform.position.x;
		var facingLeft = transform.localScale.x > 0;
		var isHeavy = sourceAB.hitType == AttackBox.HitType.Heavy || knockdownQueued;
		var isBlocked = isUsingMiniShield && canShield && facingLeft == fromLeft && !isHeavy;
		if (isUsingMiniShield && isHeavy)
			StopUsingMiniShield();
		if (isBlocked)
		{
			finalDamage *= shieldDamageRate;
			SetAnimatorTrigger("Block");
		}
		health -= finalDamage;
		if (showEffect)
			sourceAB.ShowHitEffect(this, hitPos, isCrit, sourceAB.flyMult);
		if (isDead || isBlocked || !canKnockdown)
			return finalDamage;
		// Knocked away from the attack: a hit from the right flies left.
		if (isHeavy)
		{
			var flyMult = knockdownQueued ? knockdownQueuedFlyMult : sourceAB.flyMult;
			knockdownQueued = false;
			knockdownQueuedFlyMult = 1f;
			PlayAnimGetHitKnockdown(!fromLeft, flyMult);
		}
		else
			PlayAnimGetHit();
		return finalDamage;
	}

	/// <summary>
	/// A stagger: the fighter's action is cut and a random light hit clip plays, except in a True Form
	/// that cannot be disrupted, while captured or hooked, or while knocked down.
	/// </summary>
	void PlayAnimGetHit()
	{
		if (isKnockdown || currentCapturedDuration > 0 || hookedByEnemy || isCarried)
			return;
		if (isOnTrans && !canBeDisruptedOnTrans && curFrozenDur <= 0)
			return;
		StopAllActions(false);
		SetAnimatorTrigger("GetHit");
		PlayAnimatorState(lightHitClipNames[Random.Range(0, lightHitClipNames.Length)]);
		StartAction(ActionKind.GetHit, getHitTime);
		PlayRandomSound(acGetHit);
	}

	/// <summary>
	/// The knockdown flight slows, bounces weakly off the map edges and falls to the ground; there
	/// the fighter lies knockdownRecoverTime seconds (for good when dead) and then gets up,
	/// protected for a moment.
	/// </summary>
	void UpdateKnockdown(float dt)
	{
		if (isKnockdownFlying)
		{
			StopAllMovementsOnFall();
			currentKnockdownFlySpeedAdd += dt * 15;
			currentKnockdownFlySpeed -= dt * (40 + currentKnockdownFlySpeedAdd);
			var pos = transform.position;
			if (pos.x >= GameManager.mapWidth / 2f && !knockdownFlyToLeft)
			{
				knockdownFlyToLeft = true;
				currentKnockdownFlySpeed *= 0.1f;
			}
			else if (pos.x <= -GameManager.mapWidth / 2f && knockdownFlyToLeft)
			{
				knockdownFlyToLeft = false;
				currentKnockdownFlySpeed *= 0.1f;
			}
			if (currentKnockdownFlySpeed > 0)
				pos += (knockdownFlyToLeft ? Vector3.left : Vector3.right) * currentKnockdownFlySpeed * dt;
			// The bounce happens at the edge: the fighter never lies outside the map.
			pos.x = Mathf.Clamp(pos.x, -GameManager.mapWidth / 2f, GameManager.mapWidth / 2f);
			var groundY = ConfigManager.groundY;
			if (pos.y > groundY)
			{
				currentFallSpeed += dt * 100;
				pos += Vector3.down * currentFallSpeed * dt;
			}
			if (pos.y < groundY)
				pos.y = groundY;
			transform.position = pos;
			if (currentKnockdownFlySpeed <= 0 && pos.y <= groundY)
			{
				isKnockdownFlying = false;
				heightLevel = 0;
				isFlying = false;
				targetDashPos = pos;
				SetAnimatorTrigger("KnockdownFlyEnd");
				PlayAnimatorState("KnockdownLie");
				if (isDead)
					isDeadKnockdownImmune = true;
				else
					currentKnockdownRecoverTime = knockdownRecoverTime;
			}
			return;
		}
		if (currentKnockdownRecoverTime > 0)
		{
			currentKnockdownRecoverTime -= dt;
			if (currentKnockdownRecoverTime <= 0)
			{
				currentKnockdownRecoverTime = -1f;
				if (!isDead)
					RecoverFromKnockdown();
			}
		}
	}

	void StopAllMovementsOnFall()
	{
		isDashing = false;
		isChangingHeight = false;
		dashAttackOnArrival = false;
	}

	void RecoverFromKnockdown()
	{
		SetAnimatorBool("isKnockdown", false);
		SetAnimatorTrigger("KnockdownRecover");
		PlayAnimatorState("KnockdownRecover");
		transform.position = new Vector3(transform.position.x, Mathf.Max(transform.position.y, ConfigManager.groundY), transform.position.z);
		targetDashPos = transform.position;
		StartAction(ActionKind.Recover, knockdownRecoverAnimTime);
		currentProtectTime = protectTimeOnRecover;
		currentMultiExcuseTime = multiExcuseTime;
		if (myPet != null)
			myPet.OnOwnerKnockdownRecover();
	}

	/// <summary>
	/// While hooked the fighter is pulled toward what holds it (the object it is hooked to, else its
	/// enemy) until it is hookEndDist away; then the hook ends and onHookEnds is called.
	/// </summary>
	void UpdateHook(float dt)
	{
		if (!hookedByEnemy)
			return;
		Vector3 anchor;
		if (hookedToObject != null)
			anchor = hookedToObject.transform.position;
		else if (bcEnemy != null && bcEnemy != this)
			anchor = bcEnemy.transform.position;
		else
		{
			EndHook();
			return;
		}
		anchor.z = transform.position.z;
		var offset = transform.position - anchor;
		var dist = ((Vector2)offset).magnitude;
		if (dist <= hookEndDist + 0.001f)
		{
			EndHook();
			return;
		}
		var stopAt = anchor + (dist > 0 ? offset / dist * hookEndDist : Vector3.zero);
		transform.position = Vector3.MoveTowards(transform.position, stopAt, hookPullSpeed * dt);
		targetDashPos = transform.position;
	}

	void EndHook()
	{
		hookedByEnemy = false;
		hookedToObject = null;
		heightLevel = GetClosestHeightLevel(transform.position.y);
		isFlying = heightLevel > 0;
		if (currentCapturedDuration <= 0 && !isDead)
			SetIdle();
		if (onHookEnds != null)
			onHookEnds();
	}

	/// <summary>
	/// Caught by a hook: every action stops and the fighter is pulled until the hook ends. A fighter
	/// that cannot be hooked, or is dead, is left alone.
	/// </summary>
	public void SetHooked()
	{
		if (!canBeHooked || isDead)
			return;
		StopAllActions(false);
		isKnockdownFlying = false;
		isChangingHeight = false;
		hookedByEnemy = true;
		hookedToObject = null;
		hookEndDist = defaultHookEndDist;
		SetAnimatorTrigger("GetHit");
		PlayAnimatorState("Hooked");
	}

	void UpdateShieldBoxes()
	{
		if (attackBoxes == null)
			return;
		for (var i = 0; i < attackBoxes.Length; i++)
		{
			var ab = attackBoxes[i];
			if (ab == null || ab.abType != AttackBoxType.Shield || ab.box == null)
				continue;
			if (isUsingMiniShield && !ab.box.enabled)
				ab.Attack(false);
			else if (!isUsingMiniShield && ab.box.enabled)
				ab.FadeOut();
		}
	}

	/// <summary>
	/// Falls for good: every action ends, the True Form too, and the fighter is knocked down away
	/// from its enemy.
	/// </summary>
	public virtual void Die()
	{
		if (isDead)
			return;
		isDead = true;
		_health = 0;
		StopRepeatSkill();
		StopAllActions(false);
		hookedByEnemy = false;
		hookedToObject = null;
		currentCapturedDuration = 0;
		if (isOnTrans)
			DoTransformation(true, true);
		SetAnimatorBool("isDead", true);
		SetAnimatorTrigger("Die");
		if (!isKnockdownFlying)
			PlayAnimGetHitKnockdown(bcEnemy != null && bcEnemy != this && bcEnemy.transform.position.x > transform.position.x, 1.5f);
		if (myPet != null)
		{
			myPet.isDead = true;
			myPet.Die();
		}
	}

	/// <summary>
	/// Back from the dead with healthPerc of full health and full mana; the fighter gets up at once,
	/// protected for a moment.
	/// </summary>
	public void Revive(float healthPerc)
	{
		isDead = false;
		isDeadKnockdownImmune = false;
		health = maxHealth * Mathf.Clamp01(healthPerc);
		mana = maxMana;
		SetAnimatorBool("isDead", false);
		if (hitBox != null)
			hitBox.enabled = true;
		isKnockdownFlying = false;
		transform.position = new Vector3(transform.position.x, ConfigManager.groundY, transform.position.z);
		currentKnockdownRecoverTime = 0.01f;
		if (myPet != null)
			myPet.isDead = false;
	}
	#endregion

	#region TRUE FORM AND SONIC BLAST
	/// <summary>
	/// The True Form button: transforms once the form is unlocked and its charge is full.
	/// </summary>
	public void OnClickTrueForm()
	{
		if (!isTransUnlocked || isOnTrans || ultiCharge < 1f || !CanAct())
			return;
		DoTransformation(false, false);
	}

	/// <summary>
	/// Into the True Form for transDuration seconds (the charge is used up) or back to normal. In
	/// True Form a fire hero is dragonborn, a toxic hero biohazard and an electric hero electrified.
	/// Unless isInstant, the fighter stops, plays the transformation and is protected while it
	/// lasts. Returns whether the form changed.
	/// </summary>
	public virtual bool DoTransformation(bool toNormal = false, bool isInstant = false)
	{
		if (toNormal)
		{
			if (!isOnTrans)
				return false;
			isOnTrans = false;
			currentTransDur = -1f;
			usedTransSkill = false;
			isDragonborn = isBiohazard = isElectrified = false;
		}
		else
		{
			if (isOnTrans || isDead)
				return false;
			isOnTrans = true;
			usedTransSkill = false;
			currentTransDur = transDuration;
			ultiCharge = 0;
			var cls = heroStats != null ? heroStats.heroClass : (HeroClass)0;
			isDragonborn = (cls & HeroClass.FIRE) != 0;
			isBiohazard = (cls & HeroClass.TOXIC) != 0;
			isElectrified = (cls & HeroClass.ELECTRIC) != 0;
			if (!isInstant)
			{
				StopAllActions(false);
				SetAnimatorTrigger("Transform");
				PlayAnimatorState("Transform");
				StartAction(ActionKind.Transform, transformAnimTime);
				currentProtectTime = Mathf.Max(currentProtectTime, transformAnimTime);
				if (effectTrans != null)
					effectTrans.Play(true);
				PlaySound(acTrans);
			}
		}
		SetAnimatorBool("isOnTrans", isOnTrans);
		RefreshAnimLayerWeight();
		if (myPet != null)
		{
			myPet.DoTransformation(toNormal);
			myPet.RefreshHardPoints();
		}
		// The slot is loaded again so it takes the skill of the new form.
		if (isSpawned)
			SelectedSkillSlot = _SelectedSkillSlot;
		return true;
	}

	/// <summary>
	/// The Sonic Blast: for sonicBlastManaCost of the mana bar it frees the fighter from a hook or
	/// capture, wipes out the enemy's projectiles inside sonicBlastRadius and knocks down an enemy
	/// inside it. It then cools down for sonicBlastCooldown seconds.
	/// </summary>
	public void UseSkillSonicBlast()
	{
		if (!isSpawned || !isSonicBlastUnlocked || isDead || isKnockdown || isCarried || curFrozenDur > 0)
			return;
		if (CheckSkillCoolingDown(sonicBlastId, true))
			return;
		var cost = maxMana * sonicBlastManaCost;
		if (mana < cost)
		{
			ShowWarningMana();
			return;
		}
		AddMana(-cost);
		AddSkillCooldown(sonicBlastId, sonicBlastCooldown);
		StopAllActions(false);
		hookedByEnemy = false;
		hookedToObject = null;
		currentCapturedDuration = 0;
		curFearDur = 0;
		curStunDur = 0;
		SetAnimatorTrigger("SonicBlast");
		PlayAnimatorState("SonicBlast");
		StartAction(ActionKind.SonicBlast, sonicBlastTime);
		if (effectSonicBlast != null)
			effectSonicBlast.Play(true);
		PlaySound(acSonicBlast);
		if (bcEnemy == null || bcEnemy == this)
			return;
		foreach (var sp in bcEnemy.aliveProjectiles.ToArray())
		{
			if (sp != null && sp.gameObject.activeSelf && Vector2.Distance(sp.transform.position, transform.position) <= sonicBlastRadius)
				sp.FadeOut();
		}
		if (!bcEnemy.isDead && Vector2.Distance(bcEnemy.transform.position, transform.position) <= sonicBlastRadius)
			bcEnemy.PlayAnimGetHitKnockdown(bcEnemy.transform.position.x < transform.position.x, 1.5f);
	}
	#endregion

	#region REPEAT SKILL
	/// <summary>
	/// Fires skill shotCount times, timePerShot apart, at pos spread sideways by offset: the shots
	/// are centred on pos, so 7 shots with offset (1, 0) land from 3 left to 3 right of it. Each shot
	/// has multiplier mult.
	/// </summary>
	public void StartRepeatSkill(string skillId, float timePerShot, int shotCount, Vector3 pos, Vector2 offset, float mult = 1f)
	{
		StopRepeatSkill();
		if (string.IsNullOrEmpty(skillId) || ConfigManager.CONFIG_SmallSkillData == null || !ConfigManager.CONFIG_SmallSkillData.ContainsKey(skillId))
			return;
		repeatSkillRoutine = StartCoroutine(_RepeatSkill(ConfigManager.CONFIG_SmallSkillData[skillId], timePerShot, shotCount, pos, offset, mult));
	}

	public void StopRepeatSkill()
	{
		if (repeatSkillRoutine != null)
			StopCoroutine(repeatSkillRoutine);
		repeatSkillRoutine = null;
	}

	IEnumerator _RepeatSkill(SkillData skd, float timePerShot, int shotCount, Vector3 pos, Vector2 offset, float mult)
	{
		for (var i = 0; i < shotCount; i++)
		{
			if (isDead)
				break;
			var shotPos = pos + (Vector3)(offset * (i - (shotCount - 1) / 2f));
			shotPos.x = Mathf.Clamp(shotPos.x, -GameManager.mapWidth / 2f, GameManager.mapWidth / 2f);
			FireRepeatShot(skd, shotPos, mult);
			if (i < shotCount - 1)
				yield return new WaitForSeconds(timePerShot);
		}
		repeatSkillRoutine = null;
	}

	/// <summary>
	/// A bomb rises from above its target and drops on it; a teleport or stop-on-target skill goes
	/// to shotPos; anything else flies from the current hard point toward it.
	/// </summary>
	void FireRepeatShot(SkillData skd, Vector3 shotPos, float mult)
	{
		var sp = CreateSkillMediumProjectile(skd);
		sp.SetMult(mult, Mathf.Max(mult, skd.maxMult));
		sp.moveSpeed = skd.moveSpeed;
		sp.spreadDir = 0;
		sp.isAutoAimed = false;
		if (skd.type == "bomb" && !skd.isHorizontalBomb)
		{
			sp.bombTarget = new Vector3(shotPos.x, ConfigManager.groundY, 0);
			sp.transform.position = new Vector3(shotPos.x, shotPos.y, 0);
			sp.Launch(Vector3.up);
		}
		else if (skd.isTeleport || skd.stopOnTarget)
		{
			sp.transform.position = currentHardPoint.position;
			sp.bombTarget = new Vector3();
			sp.Launch(shotPos);
		}
		else
		{
			var from = currentHardPoint.position;
			sp.transform.position = from;
			sp.bombTarget = new Vector3();
			var dir = shotPos - from;
			dir.z = 0;
			sp.Launch(dir.sqrMagnitude > 0.0001f ? dir.normalized : Vector3.down);
		}
	}
	#endregion

	#region ANIMATION EVENTS
	void OnAnimAttack(int frame)
	{
		if (pendingMeleeHit != ActionKind.None)
			LandMeleeHit();
	}

	/// <summary>
	/// The fire frame of a skill that waits for it.
	/// </summary>
	void OnAnimFire(int index)
	{
		if (queuedMult <= 0)
			return;
		var mult = queuedMult;
		queuedMult = 0;
		queuedFireWait = 0;
		if (!isDead && skillDataSmall != null)
			UseSkillMedium(mult);
	}

	void OnAnimFireSkillFinish(int index)
	{
		SetAnimatorTrigger("FireSkillDone");
		if (currentAction == ActionKind.None && !IsUsingSkill() && !isKnockdown && !isDead)
			SetIdle();
	}

	void OnAnimFinish1Throw()
	{
		if (remainingKiblastShots > 0 && !isReleasingMedium)
			FireNextVolleyShot();
	}

	void OnAnimFinishKameFire()
	{
		currentFireFinishingTime = 0;
	}

	void OnAnimLaunchBombFinish()
	{
		if (currentAction == ActionKind.None && !IsUsingSkill() && !isKnockdown && !isDead)
			SetIdle();
	}

	/// <summary>
	/// A clip that fires a skill of its own (a True Form follow-up) at full power.
	/// </summary>
	void OnAnimForceFireSkill(string skillId)
	{
		if (isDead || string.IsNullOrEmpty(skillId) || ConfigManager.CONFIG_SmallSkillData == null || !ConfigManager.CONFIG_SmallSkillData.ContainsKey(skillId))
			return;
		SkillData skd = ConfigManager.CONFIG_SmallSkillData[skillId];
		TrackMedium();
		UseSkillMedium(skd.maxMult, skd);
	}

	void OnAnimBlockEnd()
	{
		ResetAnimatorTrigger("Block");
	}

	void OnAnimKnockdownEnd()
	{
		if (currentAction == ActionKind.Recover)
			EndAction();
	}

	void OnAnimStartEffectSlash(int index)
	{
		if (effectSlashes != null && index >= 0 && index < effectSlashes.Length && effectSlashes[index] != null)
			effectSlashes[index].Play(true);
	}

	void OnAnimFinishEffectSlash(int index)
	{
		if (effectSlashes != null && index >= 0 && index < effectSlashes.Length && effectSlashes[index] != null)
			effectSlashes[index].Stop(true);
	}

	/// <summary>
	/// Beams already fired stop following the hard point.
	/// </summary>
	void OnAnimStopBeamFollow()
	{
		foreach (var sp in myProjectiles)
		{
			if (sp != null && sp.skillData != null && sp.skillData.isInstant)
				sp.forceStopBeamFollow = true;
		}
	}
	#endregion
}
