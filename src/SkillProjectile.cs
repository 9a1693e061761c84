/*
 * Drives a skill projectile taken from the pool. Launch records the launch state, casts a box
 * along the aim to size any beam line, then fires at once through ActualLaunch or after
 * GetLaunchDelay through a coroutine. Update then runs each frame as a set of timers that use -1
 * to mean inactive: the grow scale, the lifetime, the bomb drop delay and the move delay. After
 * the timers it moves the projectile by lerping to a stop target, homing or flying straight, and
 * for carry skills it drags the owner along. Pellet waves spawn pooled copies that credit their
 * hits back to the first projectile, and OnEnable and OnDisable reset per-use state and undo what
 * was done to the owner.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using EvneLin;

public class SkillProjectile : AttackBox {
	[Header("SKILL PROJECTILE")]
	public bool alignModelRotation = true;
	public bool isAutoParent = true;
	public float hookEndDistance = 3f;
	public float distanceDamageBonusMult = 0;

	public bool effectOnTimeOut = true;
	public bool ownerIdleOnDisable = true;

	/// <summary>
	/// Set to the projectile's position on every Launch.
	/// </summary>
	public Vector3 oriLaunchPos;
	/// <summary>
	/// Counts only while isLaunched; the carried effect waits until it passes 0.2 seconds.
	/// </summary>
	public float timeSinceLaunch;

	public float moveDelay;
	/// <summary>
	/// Reloaded from moveDelay by Launch; movement and owner carrying wait until it reaches zero or
	/// below.
	/// </summary>
	protected float curMoveDelay;

	public bool carryOwner_autoMelee = false;
	/// <summary>
	/// Reset to the initial 20 on each carry launch, then raised by 250 per second while the owner
	/// trails, so after 0.2 seconds the lerp factor is 70 and the owner catches up faster.
	/// </summary>
	private float carryOwner_curLerpSpeed = 20;
	private float carryOwner_initLerpSpeed = 20;
	/// <summary>
	/// Margin kept between the carried projectile and the map's side edges.
	/// </summary>
	public float carryOwner_safeOffset = 0.1f;
	public bool carryOwner_rotate;

	public float zapRadius;
	/// <summary>
	/// pellets is the count per wave and pelletLevel the waves still to spawn; pelletHits is
	/// counted only on the projectile that pelletOriSP points to.
	/// </summary>
	public int pellets;
	public int pelletLevel;
	public float pelletDelay;
	public SkillProjectile pelletOriSP;
	public int pelletHits;

	public bool isFromGround;
	public bool isTeleport;

	private float currentGrowTime = -1f;
	public float growTime;
	private Vector3 targetGrowSize;

	public LayerMask beamBlockLayers;
	public LineBeamAnimator beamLine;
	public bool isMuzzleRotSynced;
	/// <summary>
	/// Number of owner-following frames an instant beam gets after launch; the current counter
	/// stays -1 until Launch arms it.
	/// </summary>
	const int beamFollowFrames = 2;
	private int currentBeamFollowFrames = -1;
	public float beamMaxLength = 30;
	public float maxLineFps = 80;
	public float muzzleLifeTime;
	public ParticleSystem builtinMuzzle;

	public LineRenderer[] lines;
	public GameObject targetObj;
	public ParticleSystemRenderer psrRay;
	public ParticleSystem beamRay;
	public ParticleSystem[] effectFly;

	public float bombDropDelay = 0.1f;
	public Vector3 bombTarget;
	/// <summary>
	/// -1 is idle, a positive value counts down, and the first frame at or below zero triggers the
	/// drop.
	/// </summary>
	private float currentBombDropDelay = -1;
	public bool isDroppingBomb;
    /// <summary>
    /// Pitch stored in fixed point (degrees times 50); zero means no spread rotation.
    /// </summary>
    public short spreadDir;
    public Transform inner;
	/// <summary>
	/// -1 is inactive, a positive value counts down, and any value in (-1, 0] makes Update expire
	/// the projectile once.
	/// </summary>
	protected float currentLifeTime = -1f;
	public float lifeTime;
	public bool isHolming;
	public float innerRotSpeed = 3f;
	public float curveAmount = 125f;
	public float limitDistanceFromEdges = 1f;

	public GameObject floorDetailPrefab;

	public bool isMoving;
	public float moveSpeed = 1f;
	public Vector3 targetDirection;
    /// <summary>
    /// Keeps Expire to one call per enable; OnDisable clears it.
    /// </summary>
    private bool lifeTimeHitPlayed = false;
    public bool beamAlwaysFollows = false;
    public bool forceStopBeamFollow = false;
    public bool reachedStopTarget = false;
    public TrailRenderer[] trails;

	public bool isAutoAimed;
	public bool isLaunched;
	/// <summary>
	/// Owner position at launch, passed to GetTeleportPos while carrying.
	/// </summary>
	private Vector3 ownerLaunchPos;

	/// <summary>
	/// A value in (-1, 0] expires the projectile on the next Update; the fire-finishing break uses
	/// 0.1 seconds.
	/// </summary>
	public void TimeOut(float time) {
		currentLifeTime = time;
	}

	protected override void Awake () {
		base.Awake();
        isMelee = false;
    }

	protected override void Start () {
		base.Start();
    }
    protected override void Update () {
        base.Update();
        if(isLaunched) {
            if (!forceStopBeamFollow &&
                skillData.isInstant &&
                abType != AttackBoxType.Bomb) {
                // && binds tighter than ||, so beamAlwaysFollows alone is enough; otherwise the
                // follow frames, lifetime and attack lifetime must all be positive.
                if (currentBeamFollowFrames > 0 &&
                    currentLifeTime > 0 &&
                    currentAttackLifeTime > 0 ||
					beamAlwaysFollows) {
                    // follow owner, no longer fireable
                    if(!owner.isKnockdown &&
                       !owner.isChangingHeight && !owner.isDashing) {
                        // Frames spent knocked down, changing height or dashing are not counted,
                        // so with beamFollowFrames 2 the beam snaps to the hard point for two
                        // usable frames.
                        if (currentBeamFollowFrames > 0) {
                            currentBeamFollowFrames--;
						}
                        // The beam keeps its own z and takes only x and y from the hard point.
                        transform.position = new Vector3(owner.currentHardPoint.position.x, 
													     owner.currentHardPoint.position.y,
													     transform.position.z);
                        DrawLines();
                    }
                }
            }
            timeSinceLaunch += Time.deltaTime;
        }
        if(curMoveDelay > 0) {
            curMoveDelay -= Time.deltaTime;
		}
		// Scale grows linearly; with growTime 1 and 0.25 left it is 0.75 of the target. The first
		// frame below zero snaps to full size and sets -1 so this runs no further.
		if(currentGrowTime > 0) {
			currentGrowTime -= Time.deltaTime;
			transform.localScale = targetGrowSize * (growTime - currentGrowTime) / growTime;
		}else if(currentGrowTime > -1) {
			currentGrowTime = -1;
			transform.localScale = targetGrowSize;
		}
		if(currentLifeTime > 0) {
			currentLifeTime -= Time.deltaTime;
		}
        // A default vector means no bomb target was set.
        if(bombTarget != default(Vector3)) {
            if(currentBombDropDelay > 0) {
                currentBombDropDelay -= Time.deltaTime;
			}else if(currentBombDropDelay > -1) {
                currentBombDropDelay = -1;
                isDroppingBomb = true;
                if(effectContainer != null) {
                    effectContainer.SetActive(true);
                }
                if(!isFromGround) {
                    Launch(Vector3.down, false);
                }
            }
        }
        // A non-horizontal projectile more than 2 units above the map's top edge (y above 7 when
        // mapHeight is 10) is disabled if it has no bomb target; otherwise it waits above the
        // target.
        if(!skillData.isHorizontalBomb && transform.position.y > GameManager.mapHeight / 2f + 2) {
			if(bombTarget == default(Vector3)) {
                gameObject.SetActive(false);
			}
			else if(currentBombDropDelay == -1 && !isDroppingBomb) {
                transform.position = new Vector3(bombTarget.x, transform.position.y, transform.position.z);
                currentBombDropDelay = bombDropDelay;
                if(owner.objBombTarget != null && !skillData.hideIndicator) {
                    owner.objBombTarget.PlayAnimDropDelay(bombDropDelay);
                }
                isMoving = false;
                owner.currentBomb = this;
			}
        }
        else if(isFromGround && !isDroppingBomb) {
				currentBombDropDelay = bombDropDelay;
                isDroppingBomb = true;
                if(owner.objBombTarget != null && bombDropDelay > 0 && skillData.castTime <= 0) {
                    owner.objBombTarget.PlayAnimDropDelay(bombDropDelay);
                }
        }
        if(isStopOnImpact && isHitAlready) {
            isMoving = false;
        }
		// The return skips movement and carrying on the frame the projectile expires.
		if(currentLifeTime <= 0 && currentLifeTime > -1 && !lifeTimeHitPlayed) {
            lifeTimeHitPlayed = true;
			Expire();
			return;
		}else if(isMoving && curMoveDelay <= 0) {
            var offset = Vector3.zero;
            // Here targetDirection is used as a position and approached by an exponential lerp;
            // movement stops once it is within 0.01.
            if(skillData.stopOnTarget && !reachedStopTarget) {
                transform.position = Vector3.Lerp(transform.position, targetDirection, Time.deltaTime * moveSpeed);
                if((transform.position - targetDirection).magnitude < 0.01f) {
                    isMoving = false;
                    reachedStopTarget = true;
                }
            }
            else if(model != null) {
                if(isHolming) {
                    if(inner != null && innerRotSpeed > 0) {
                        inner.Rotate(model.transform.forward, Time.deltaTime * 360 * innerRotSpeed);
                    }
                    // Aims at the centre of the enemy's hit box; turning is capped at curveAmount
                    // degrees per second, so 125 at 60 fps is about 2.1 degrees a frame.
                    var localTargetRotation = Quaternion.LookRotation((owner.bcEnemy.transform.position + (Vector3)owner.bcEnemy.hitBox.offset) - transform.position, Vector3.forward);
			        model.transform.rotation = Quaternion.RotateTowards(model.transform.rotation, localTargetRotation, curveAmount * Time.deltaTime);
                    targetDirection = model.transform.forward;
                }
                else if(!isTeleport) {
                    model.transform.rotation = Quaternion.LookRotation(targetDirection);
                }
                // offset is always zero here; the owner's animator speed scales movement only
                // above 1, so a slowed owner does not slow the projectile.
                transform.position += (model.transform.forward + offset) * Time.deltaTime * moveSpeed * (owner.animator.speed > 1 ? owner.animator.speed : 1);
            }
		}

        if(skillData.fireFinishingTime > 0) {
		    // The check also passes when the lifetime is inactive at -1, since that is at most 1;
		    // the owner's flag is cleared so the break is applied once.
		    if(owner.isBreakingFireFinishingTime && currentLifeTime <= 1) {
                TimeOut(0.1f);
                owner.isBreakingFireFinishingTime = false;
            }
        }

		if(skillData.carryOwner && isLaunched && curMoveDelay <= 0) {
            // Keeps the carrier inside the map less the safe offset: with mapWidth 20 and offset
            // 0.1, x stays within 9.9 of the centre.
            if (transform.position.x > GameManager.mapWidth / 2f - carryOwner_safeOffset) {
                transform.position = new Vector3(GameManager.mapWidth / 2f - carryOwner_safeOffset,
                                                 transform.position.y, transform.position.z);
            }
            else if (transform.position.x < -GameManager.mapWidth / 2f + carryOwner_safeOffset) {
                transform.position = new Vector3(-GameManager.mapWidth / 2f + carryOwner_safeOffset,
                                                 transform.position.y, transform.position.z);
            }
			Vector3 targetPos = owner.GetTeleportPos(transform.position, ownerLaunchPos, skillData);
			var dist = (targetPos - owner.transform.position).magnitude;
			// Within 0.2 the owner snaps onto the target instead of approaching it forever through
			// the lerp.
			if(dist < 0.2f) {
				owner.transform.position = targetPos;
			}else {
                carryOwner_curLerpSpeed += Time.deltaTime * 25 * 10;
                if(!isTeleport) {
				    owner.transform.position = Vector3.Lerp(owner.transform.position, targetPos, Time.deltaTime * carryOwner_curLerpSpeed);
				}else {
				    owner.transform.position = targetPos;
				}
			}
			owner.FaceEnemy();
            if(timeSinceLaunch > 0.2f && owner.effectCarried != null && !owner.effectCarried.isPlaying) {
                owner.effectCarried.Play();
            }
            owner.targetDashPos = owner.transform.position;
			if(carryOwner_rotate) {
				// Adds a 90 degree yaw whose sign follows the owner's facing, taken from the sign
				// of its x scale.
				var targetRotation = model.transform.rotation * Quaternion.Euler(0, owner.transform.localScale.x < 0 ? -90 : 90, 0);
				owner.modelContainer.rotation = Quaternion.Lerp(owner.modelContainer.rotation, targetRotation, Time.deltaTime * 15);
			}
		}
	}

	public void Expire() {
		// A non-instant projectile may show its hit effect where it timed out; both branches fade
		// out.
		if(skillData != null && !skillData.isInstant) {
		    if(effectOnTimeOut) {
		        ShowHitEffect(null);
		    }
		    FadeOut();
		}else {
		    FadeOut();
		}
	}

    public override void FadeOut(float forcedTime = -1) {
        // Clearing the lifetime stops Update from expiring the projectile again while it fades.
        currentLifeTime = -1;
        if(owner.current2ndBeam == this) {
            owner.current2ndBeam = null;
        }
        base.FadeOut(forcedTime);
    }

    public void ShowEffectFly(bool isShown) {
        if(effectFly != null) {
    	    for(int i = 0;i < effectFly.Length;i++) {
    	        if(isShown) {
    		        effectFly[i].Play();
    			}else {
    		        effectFly[i].Stop();
    			}
    		}
        }
    }

	/// <summary>
	/// Each call uses up one level, waits pelletDelay, and starts the next wave before spawning, so
	/// waves stay one delay apart: pelletLevel 3 gives waves at one, two and three delays.
	/// </summary>
	public IEnumerator InitPellets(SkillProjectile oriSP) {
		if(pelletLevel <= 0 || pellets <= 0) {
			yield break;
		}
		pelletLevel--;

		yield return new WaitForSeconds(pelletDelay);
		if(pelletLevel > 0) {
			StartCoroutine(InitPellets(oriSP));
		}

		GameObject prefabClone = gameObject;
		Quaternion oriRot = model.transform.localRotation;
		for(int i = 0;i < pellets;i++) {
			// This projectile's own game object is the pool key for the pellets.
			SkillProjectile sp = PoolManager.GetObject(prefabClone).GetComponent<SkillProjectile>();
			sp.transform.SetParent(GameManager.instance.projectileContainer);
			sp.skillData = skillData;
			sp.owner = owner;
            // Every pellet points to the first projectile, so hits from all waves add up on it.
            sp.pelletOriSP = oriSP;
            sp.powerMult = powerMult;
            sp.transform.position = transform.position;
            // Pellet i gets a random spread up to spreadPerMult times i, so pellet 0 has zero
            // spread and keeps the aim.
            sp.spreadDir = CalcSpreadRotationShort(owner.currentHardPoint.position, targetDirection, 
                                                   skillData.spreadPerMult * i, isRandom: true);
			sp.Launch(targetDirection, false);
		}
	}

	public virtual void Launch(Vector3 direction, bool showMuzzle = true) {
        // Order matters: state is reset and the direction settled before the beam cast, which uses
        // the model's rotation, and the owner is marked carried only after ActualLaunch.
        timeSinceLaunch = 0f;
		oriLaunchPos = transform.position;
		curMoveDelay = moveDelay;

        if(pelletLevel > 0) {
			StartCoroutine(InitPellets(this));
		}
        
        isLaunched = true;
        ownerLaunchPos = owner.transform.position;
        if (skillData.isInstant && abType != AttackBoxType.Bomb) {
            currentBeamFollowFrames = beamFollowFrames;
            forceStopBeamFollow = false;
        }
        // A spread pellet replaces the given direction with the model's forward after the spread
        // rotation.
        if(spreadDir != 0) {
            model.transform.rotation = CalcSpreadRotation(spreadDir, owner.transform.localScale.x);
            direction = model.transform.forward;
        }
		// Z is zeroed so the projectile flies in the 2D plane.
		direction.z = 0;
		targetDirection = direction;
		
        // For teleports targetDirection is a world position; carry skills first snap its y to the
        // closest configured height.
        if(isTeleport) {
            if(skillData.carryOwner) {
                targetDirection.y = ConfigManager.GetClosestHeight(targetDirection.y);
            }
            transform.position = targetDirection;
            if (model != null) {
		        model.transform.localScale = new Vector3(owner.bcEnemy.transform.localScale.x, 1, 1);
            }
            owner.currentBomb = this;
        }
        else if(spreadDir == 0 && alignModelRotation && model != null) {
			model.transform.rotation = Quaternion.LookRotation(targetDirection);
		}
        if(skillData.carryOwner) {
			carryOwner_curLerpSpeed = carryOwner_initLerpSpeed;
		}
        if(isFromGround) {
            transform.position = new Vector3(transform.position.x, ConfigManager.groundY, transform.position.z);
        }
        if(beamLine != null) {
            if (beamLine.impact != null) {
                beamLine.impact.gameObject.SetActive(false);
            }
            // A box 0.1 wide and rayHeight times powerMult tall is swept along the model's forward
            // up to beamMaxLength, only against beamBlockLayers.
            var allHits = Physics2D.BoxCastAll(transform.position,
                                               new Vector2(0.1f, skillData.rayHeight * powerMult),
                                               0, model.transform.forward, beamMaxLength, beamBlockLayers);

            if (allHits != null) {
                float closestDistance = -1;
                Transform closestHit = null;
                Vector2 closestPoint = default(Vector2);
                foreach(var hit in allHits) {
                    var ab = hit.collider.GetComponent<AttackBox>();
                    if(ab != null) {
                        // Skips the owner's own attack boxes and, when this projectile is
                        // destroyed by bigger ones, boxes whose powerMult does not exceed its own.
                        if(ab.owner == owner ||
                            ab.powerMult <= powerMult &&
                            isDestroyedOnHitBigger) {
                            continue;
                        }
                    }
                    if(hit.collider.gameObject.layer == LayerMask.NameToLayer("Wall")) {
                        var wall = hit.collider.GetComponent<Wall>();
                        // Walls are skipped when walls are ignored or the wall's attack box
                        // belongs to the owner.
                        if(ignoreWalls || (wall != null && wall.ab != null && wall.ab.owner == owner)) {
                            continue;
                        }
                    }
                    // The nearest remaining hit, by distance from the projectile, sets where the
                    // beam ends.
                    var dist = Vector2.Distance(hit.point, transform.position);
                    if(closestDistance < 0 || dist < closestDistance) {
                        closestDistance = dist;
                        closestHit = hit.collider.transform;
                        closestPoint = hit.point;
                    }
                }

                if(closestHit != null) {
                    // A beam that pierces shield walls runs its full length when the nearest hit
                    // is one.
                    if(!pierceShieldWall ||
                       closestHit.gameObject.name != "ShieldWall") {
                        // The length is measured from the beam line's transform to the hit and
                        // laid along targetDirection from the projectile.
                        beamLine.endPos = transform.position + 
                                          targetDirection * Vector2.Distance(closestPoint, beamLine.transform.position);
                    }else {
                        beamLine.endPos = transform.position + 
                                          targetDirection * beamMaxLength;
                    }
                }else {
                    beamLine.endPos = transform.position + targetDirection * beamMaxLength;
                }
                beamLine.widthMult = powerMult;
                beamLine.maxMult = maxPowerMult;
                beamLine.UpdateBeam();
			}
        }

        // The base delay is zero, so the launch happens right away unless a subclass returns a
        // positive delay.
        var launchDelay = GetLaunchDelay(direction);
        if(launchDelay > 0) {
            StartCoroutine(DelayLaunch(launchDelay, direction, showMuzzle));
        }else {
            ActualLaunch(direction, showMuzzle);
        }
        // OnDisable undoes these owner flags when the projectile is returned.
        if(skillData.carryOwner) {
			owner.StopAllMovements();
			owner.isCarried = true;
            owner.carrier = this;
        }

        if(anim != null) {
    		anim.Play("Launch");
        }
	}

    public virtual float GetLaunchDelay(Vector3 direction) {
        return 0;
    }

	IEnumerator DelayLaunch(float delay, Vector3 direction, bool showMuzzle = true) {
		yield return new WaitForSeconds(delay);
        ActualLaunch(direction, showMuzzle);
	}

    public override void ActualAttack() {
        base.ActualAttack();
        if(skillData.isTeleport && owner.teleportProjTarget.activeSelf) {
            owner.teleportProjTarget.SetActive(false);
        }
    }

	public void ActualLaunch(Vector3 direction, bool showMuzzle = true) {
        if(model != null) {
		    model.SetActive(true);
        }
        // Clearing trails stops a reused projectile from drawing a streak from its previous
        // position.
        if(trails != null) {
            for(int i = 0;i < trails.Length;i++) {
                trails[i].Clear();
            }
        }
        ShowEffectFly(true);
        if(builtinMuzzle != null && muzzleLifeTime > 0) {
            // The muzzle particles live longer in proportion to powerMult.
            builtinMuzzle.startLifetime = muzzleLifeTime * powerMult;
        }
		Attack(showMuzzle);
		// A lifetime of zero or less leaves currentLifeTime unchanged.
		if(lifeTime > 0) {
			currentLifeTime = lifeTime;
		}
		isMoving = true;
		if(goMuzzle != null && isMuzzleRotSynced && model != null) {
			goMuzzle.transform.rotation = model.transform.rotation;
		}
        // Launch hides the impact, so with a delayed launch it appears only when this runs.
        if(beamLine != null && beamLine.impact != null) {
            beamLine.impact.gameObject.SetActive(true);
        }
	}

    /// <summary>
    /// Fixed point with a step of 1/50 degree: 37.3 becomes 1865 and converts back to 37.3, and 360
    /// becomes 18000, which fits in a short.
    /// </summary>
    public static short FloatToShort(float f) {
        return (short)Mathf.RoundToInt(f * 50);
    }
    public static float ShortToFloat(short s) {
        return (float)s / 50;
    }

	/// <summary>
	/// Picks one of the two perpendicular points at random, adds its offset from position to the
	/// aim, and stores the pitch of the result as a short.
	/// </summary>
	public static short CalcSpreadRotationShort(Vector3 position, Vector3 targetDirection, float spread, bool isRandom = true) {
		var perpPoints = EvneLin.Utils.CalcPerpendicularPoints2D(position,
							 position + targetDirection, isRandom ? Random.Range(0, spread) : spread);
        return FloatToShort(Quaternion.LookRotation((Vector2)targetDirection + (perpPoints[Random.Range(0,2)] - (Vector2)position)).eulerAngles.x);
    }
    /// <summary>
    /// Yaw is 90 when the owner faces left (negative x scale) and 270 otherwise, with the stored
    /// pitch.
    /// </summary>
    public Quaternion CalcSpreadRotation(short rot, float scaleX) {
		return Quaternion.Euler(ShortToFloat(rot), scaleX < 0 ? 90 : 270, 0);
    }

	protected override void OnTriggerEnter2D (Collider2D col) {
		base.OnTriggerEnter2D(col);
	}

	void OnDestroy() {
	}

    protected override void OnEnable() {
        base.OnEnable();
        
        // Bomb and stop-target state is reset so a pooled projectile starts its drop sequence
        // over.
        currentBombDropDelay = -1;
        isDroppingBomb = false;
        reachedStopTarget = false;
        
        ShowEffectFly(false);
        if(lines != null) {
            for(int i = 0;i < lines.Length;i++) {
                lines[i].gameObject.SetActive(false);
            }
        }
        
        if(effectContainer != null) {
            effectContainer.SetActive(false);
        }

        // The projectile is registered as alive only when its owner is already set on enable.
        if(owner != null) {
            owner.aliveProjectiles.Add(this);
        }
    }

    protected override void OnDisable() {
        base.OnDisable();

        // Zeroing the rigidbody's motion keeps a pooled projectile still when it is reused.
        var rBody = GetComponent<Rigidbody2D>();
        if(rBody != null) {
            rBody.velocity = Vector3.zero;
            rBody.angularVelocity = 0;
        }

        currentLifeTime = -1;
        lifeTimeHitPlayed = false;

        if(this is SkillBomb) {
            owner.currentBomb = null;
        }
        if(owner.myProjectiles.Contains(this)) {
            owner.myProjectiles.Remove(this);
        }
        if(skillData.type == "bomb" && owner.objBombTarget != null) {
            owner.objBombTarget.Hide();
        }
        // Releases a carried owner. Unless it is knocked down, it may stop its actions, then
        // follows up with an automatic heavy melee if the projectile hit something or snaps to the
        // closest height, then idles and resets its model rotation.
        if(skillData.carryOwner) {
            owner.isCarried = false;
			if(owner.effectCarried != null) {
				owner.effectCarried.Stop();
			}
            owner.carrier = null;
            owner.hitBox.enabled = true;
			if(!owner.isKnockdown) {
				if(ownerIdleOnDisable) {
					owner.StopAllActions(isIdle: false);
				}
				if(carryOwner_autoMelee && bcHit != null) {
					owner.SnapMeleeToEnemy(anim: true, restorePrevChar: false);
					owner.UseHeavyAttack(isAuto: true);
                }else {
                    owner.SnapToClosestHeight(true);
                }
				if(ownerIdleOnDisable) {
					owner.SetIdle();
				}
				if(carryOwner_rotate) {
					owner.ResetModelRotation();
				}
			}
			owner.FaceEnemy();
        }

        if(owner != null) {
            owner.aliveProjectiles.Remove(this);
        }
    }

    public override void CastRay() {
		base.CastRay();
        var dir = targetDirection;
        // Ground bombs always cast straight up.
        if(isFromGround) {
            dir = Vector3.up;
        }
		// Square box of rayHeight times powerMult swept 30 units against all layers.
		RaycastHit2D[] hits = Physics2D.BoxCastAll(transform.position, new Vector2(skillData.rayHeight * powerMult,
																				  skillData.rayHeight * powerMult),
												   0, dir, 30);
		if(hits != null) {
            int blockLayer = 0;
			for(int i = 0;i < hits.Length;i++) {
				// blockLayer is checked at the top of the loop, so the blocking hit itself is
				// still processed and only the hits after it are skipped.
				if(blockLayer > 0) {
					break;
				}
				BasePet pet = null;
				BaseCharacter bc = null;
				bc = hits[i].collider.GetComponent<BaseCharacter>();
				pet = hits[i].collider.GetComponent<BasePet>();
				if(!ignoreWalls) {
					Wall wall = null;
			        if(hits[i].collider.gameObject.layer == LayerMask.NameToLayer("Wall")) {
						wall = hits[i].collider.GetComponent<Wall>();
						if(wall != null &&
                           wall.ab != null &&
                           wall.ab.owner != owner) {
                            blockLayer++;
						}
			        }
				}
				// Enemy-team characters block the beam; teammates do not.
				if(bc != null && bc.teamId != owner.teamId) {
                    blockLayer++;
				}
                // The hit position is projected onto the cast direction at the hit's distance from
                // the projectile.
                var hitPos = transform.position + dir * Vector2.Distance(transform.position, hits[i].point);
				ProcessCollision(hits[i].collider, hitPos);
				var ab = hits[i].collider.GetComponent<AttackBox>();
				if(ab != null && ab.owner != owner && ab.abType == AttackBoxType.Shield) {
					// An enemy shield blocks unless the skill pierces on the ground and the
					// shield's owner is at height 0, or the beam can pierce shields.
					if(!skillData.canPierceOnGround ||
					   ab.owner.heightLevel != 0) {
                        if(!skillData.canBeamPierceShield) {
	                        blockLayer++;
						}
					}
				}
			}
		}
	}

    public override void ShowHitEffect(BaseCharacter bc, Vector3 hitPos = default(Vector3), bool isCrit = false, float flyMult = 1, BasePet bp = null) {
        // Only the character, position and crit flag are passed on.
        base.ShowHitEffect(bc, hitPos, isCrit);
        if(skillData != null && skillData.type == "bomb" && owner.objBombTarget != null) {
            owner.objBombTarget.Hide();
        }
    }

	public void DrawLines() {
		if(lines != null) {
			for(int i = 0;i < lines.Length;i++) {
				// The number of line groups drawn follows powerMult: 2.5 draws groups 0, 1 and 2.
				if(i < powerMult) {
                    var lrs = lines[i].GetComponentsInChildren<LineRenderer>();
                    for(int j = 0;j < lrs.Length;j++) {
                        lrs[j].SetPosition(0, Vector3.zero);
				        // Each line runs from its own origin to the current hit position in its
				        // parent's space, and its animation fps falls with power, so 80 divided by
				        // 2 is 40.
				        lrs[j].SetPosition(1, lrs[j].transform.parent.InverseTransformPoint(currentHitPos));
                        lrs[j].GetComponent<UVTextureAnimator>().Fps = maxLineFps / powerMult;
                        lrs[j].gameObject.SetActive(true);
                    }
				}
			}
		}
	}

    public override void ProcessCollision(Collider2D col, Vector3 hitPos = default(Vector3)) {
		// Hits more than 2 units above height2 are ignored entirely, including the line drawing.
		if(hitPos.y > GameManager.height2 + 2) {
			return;
		}
        base.ProcessCollision(col, hitPos);
		DrawLines();
    }

    public override void OnHitEnemy() {
        base.OnHitEnemy();

        // Pellet hits add up on the first projectile; once they reach pelletsToKnockdown (the
        // third hit when it is 3) a knockdown with the pellet fly multiplier is queued on the
        // enemy.
        if(pelletOriSP != null && pelletOriSP.skillData.pelletsToKnockdown > 0) {
            pelletOriSP.pelletHits++;
            if(pelletOriSP.pelletHits >= pelletOriSP.skillData.pelletsToKnockdown) {
                owner.bcEnemy.knockdownQueued = true;
                owner.bcEnemy.knockdownQueuedFlyMult = pelletOriSP.skillData.pelletKnockdownFlyMult;
            }
        }
    }
}
