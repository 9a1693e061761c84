/*
 * Drives a companion object each frame. When it is idle, it glides toward a dash target. When it
 * is knocked back, it runs its own knockback flight, which slows down, bounces weakly off the map
 * edges, falls under gravity and lands, and then counts down a recovery timer before it flies
 * again. In LateUpdate it turns toward the owner's enemy by flipping the sign of its local x scale
 * and yawing the hip bone within 45 degrees. All animator calls pass a filter that lets outside
 * calls touch only whitelisted names, while the pet's own calls pass isOwn. Transformation swaps
 * the active renderers, the hip bone and the fly effect.
 */
using UnityEngine;

public class BasePet : MonoBehaviour
{
	public delegate void EventOnKnockdownRecover ();

	/// <summary>
	/// Update and isIdle compare the current layer-0 clip against these names to decide whether the
	/// pet may move.
	/// </summary>
	public static string[]	idleClipNames 		= new string[]{"IdleStay","IdleFly"};
	public static string[]	lightHitClipNames 	= new string[]{"GetHit0","GetHit1","GetHit2","GetHit3","GetHit4"};
	public static string[]	dashClipNames 		= new string[]{"DashForward","DashBackward","DashUp","DashDown"};

	public bool						knockdownWithOwner;
	public float					knockdownGroundOffsetY = 0.1f;
	public ParticleSystem			effectFly,effectFly_T;
	public Transform				bone_hip_T,bone_hip_N,hardPoint_throw_T,hardPoint_kame_T,hardPoint_bomb_T;
	public Renderer[]				meshRenderersT,meshRenderers;
	public bool						wrapBoneHip;
	public TweenPosition			twnFly;
	public Collider2D				hitBox;
	public int						heightLevel;

	/// <summary>
	/// When this list is non-empty, a PlayAnimatorState call without isOwn only plays names found
	/// here; an empty list lets every name through.
	/// </summary>
	public string[]					ownerAnimClones;		//clips that owner can play
	/// <summary>
	/// Same rule as ownerAnimClones, applied to the bool, int, float and trigger setters below.
	/// </summary>
	public string[]					ownerAnimParams;		//params that owner can set

	public AIController				selfAI;
	public PetAI					petAI;
	public Transform				hardPoint_throw,hardPoint_kame,hardPoint_disc,hardPoint_bomb,hardPoint_ulti,currentHardPoint;
	public Transform				bone_hip;
	public Transform				animContainer;
	public Animator					anim;
	public bool						isDead;
	public BaseCharacter			petOwner;

	public EventOnKnockdownRecover	onKnockdownRecover;
	/// <summary>
	/// Update chases this point with SmoothDamp. While a non-idle clip plays and moveRequiresIdle
	/// is set, Update pins it to the current position.
	/// </summary>
	public Vector3					targetDashPos;
	public float					trackRotSpeed 		= 10f;
	public bool						keepTrackingEnemy 	= true;
	public bool						moveRequiresIdle	= true;
	public bool						scaleWithPowerMult	= true;
	public bool[]					trackTargetOnSkill	= new bool[3];
	/// <summary>
	/// SmoothDamp keeps its running speed in this field between frames, so it must not be reset in
	/// the middle of a move.
	/// </summary>
	public Vector3					velocity	 		= Vector3.zero;
	public float					smoothTime	 		= 0.3f;

	protected float					skillCharge = -1f;

	//flying
	private bool					isMoving;
	private bool					_isFlying;
	/// <summary>
	/// Each effect is started or stopped only when its playing state differs from the new value, so
	/// setting the same value again does not restart the particles.
	/// </summary>
	public bool						isFlying
	{
		get{ return _isFlying; }
		set
		{
			_isFlying = value;
			if( effectFly != null )
			{
				if( _isFlying && !effectFly.isPlaying )			effectFly.Play(true);
				else if( !_isFlying && effectFly.isPlaying )	effectFly.Stop(true);
			}
			if( effectFly_T != null )
			{
				if( _isFlying && !effectFly_T.isPlaying )			effectFly_T.Play(true);
				else if( !_isFlying && effectFly_T.isPlaying )	effectFly_T.Stop(true);
			}
		}
	} 

	private bool					inited;

	public virtual void SetSkillCharge(float val)
	{
		skillCharge = val;
	}

	protected virtual void Awake()
	{
		// Makes sure a PetAI exists and points back at this pet before any Start runs.
		petAI 		= gameObject.GetOrAddComponent<PetAI>();
		petAI.owner = this;
	}

	protected void Start()
	{
		// A pet that falls with its owner recovers 1.2 times slower than characters, for example 3
		// seconds if BaseCharacter uses 2.5; otherwise it keeps the field default of 2.5.
		if( knockdownWithOwner )
		{
			knockdownRecoverTime = BaseCharacter.knockdownRecoverTime * 1.2f;
		}
	}

	protected virtual void LateUpdate()
	{
		FaceEnemy ();
	}

	protected virtual void Update()
	{
		if( petOwner == null ) return;
		if( isDead )return;

		string currentAnim = currentClipName;
		if( moveRequiresIdle && !currentAnim.In(idleClipNames) )
		{
			targetDashPos 		= transform.position;
		}

		if( !isKnockdown && !petOwner.isDead )
		{
			// Unity's Vector3 inequality is approximate, so once SmoothDamp gets within about 1e-5
			// of the target, the else branch clears isMoving.
			if( targetDashPos != transform.position )
			{
				transform.position 	= Vector3.SmoothDamp(transform.position, targetDashPos, ref velocity, smoothTime);
			}
			else if( isMoving )		StopMoving();
		}

		if( isKnockdownFlying )
		{
			// The deceleration itself grows, because the extra term rises by 15 per second. A
			// starting speed of 10 solves 40t + 7.5t² = 10 and reaches zero after about 0.24
			// seconds.
			currentKnockdownFlySpeedAdd 	+= Time.deltaTime * 15;
			currentKnockdownFlySpeed 		-= Time.deltaTime * (40+currentKnockdownFlySpeedAdd);

			// Passing either half map width reverses the flight and cuts the speed to a tenth,
			// giving a weak bounce back onto the stage.
			if( transform.position.x > GameManager.mapWidth/2f )
			{
				knockdownFlyToLeft = true;
				currentKnockdownFlySpeed *= 0.1f;
			}
			else if( transform.position.x < -GameManager.mapWidth/2f )
			{
				knockdownFlyToLeft = false;
				currentKnockdownFlySpeed *= 0.1f;
			}

			if( currentKnockdownFlySpeed > 0 )
				transform.position 			+= (knockdownFlyToLeft? Vector3.left : Vector3.right) * currentKnockdownFlySpeed * Time.deltaTime;
			float groundY = ConfigManager.groundY + knockdownGroundOffsetY;
			if( transform.position.y > groundY )
			{
				// Gravity adds 100 units per second to the fall speed, and only while the pet is
				// above the ground line.
				currentFallSpeed 		+= Time.deltaTime * 100;
				transform.position 		+= Vector3.down * currentFallSpeed * Time.deltaTime;
			}

			if( transform.position.y < groundY )
			{
				transform.position = new Vector3 (transform.position.x, groundY, transform.position.z);
			}

			// Recovery begins only when the horizontal speed is used up and the pet is on the
			// ground; until then it keeps falling.
			if( currentKnockdownFlySpeed <= 0 )
			{
				if( transform.position.y <= groundY ) //do ground check
				{
					//start recover
					SetAnimatorBool("isKnockdown",false,true);
					ResetAnimatorTrigger("KnockdownRecover",true);
					SetAnimatorTrigger("KnockdownFlyEnd",true);


					isKnockdownFlying		= false;
					// Hands over to the recovery timer below; isKnockdown stays true while that
					// timer is positive.
					currentKnockdownRecoverTime = knockdownRecoverTime;
					targetDashPos 			= transform.position;
					heightLevel 			= 0;

					twnFly.enabled 			= false;
				}
			}
		}

		// The timer counts down while positive. The first frame it reaches zero or less sets it to
		// -1, so the recovery block runs exactly once; -1 means idle.
		if( currentKnockdownRecoverTime > 0 )
		{
			currentKnockdownRecoverTime -= Time.deltaTime;
		}
		else if( currentKnockdownRecoverTime > -1)
		{
			currentKnockdownRecoverTime = -1;
			heightLevel 			= 0;
			if( !isDead && !petOwner.isDead )
			{
				SetAnimatorTrigger("KnockdownRecover",true);

				if( onKnockdownRecover != null )
					onKnockdownRecover();

				// Moves the pet just off targetDashPos, which was set on landing, so the move
				// branch runs again on the next frame.
				transform.position += Vector3.right * 0.001f;
				twnFly.enabled 		= true;
				isFlying 			= true;
			}
		}

		// Runs once, on the first Update that has a live owner. It inserts an empty parent above
		// the hip bones, so that FaceTarget and onIdle rotate the wrapper. bone_hip_N is pointed
		// at the wrapper so that DoTransformation(true) restores it.
		if( !inited )
		{
			inited = true;
			if( wrapBoneHip )
			{
				GameObject go = new GameObject();
				go.name = "HipRotate (Added)";
				go.transform.SetParent(bone_hip.parent);	go.transform.ZeroToParent(true,true,true);
				bone_hip.SetParent(go.transform);			bone_hip = go.transform;
				bone_hip_N = bone_hip;
				if( bone_hip_T != null )
				{
					go = new GameObject();
					go.name = "HipRotateT (Added)";
					go.transform.SetParent(bone_hip_T.parent);	go.transform.ZeroToParent(true,true,true);
					bone_hip_T.SetParent(go.transform);			bone_hip_T = go.transform;
				}
			}
		}
	}

	public bool 	isKnockdown
	{
		get
		{
			return (isKnockdownFlying || currentKnockdownRecoverTime > 0 );
		}
	}

	public void 	TakeHit(float damage,AttackBox sourceAttack, Vector3 hitPos)
	{
		// Damage and hit position are ignored. The pet flies left when the enemy is to its right,
		// so it is always thrown away from the enemy.
		PlayAnimGetHitKnockdown( petOwner.bcEnemy.transform.position.x > transform.position.x );
	}

	public bool			isKnockdownFlying;
	private float		currentFallSpeed;
	private float		currentKnockdownFlySpeed;
	private float		currentKnockdownFlySpeedAdd;
	private const 	float _knockdownFlySpeed	= 10;
	private float		knockdownRecoverTime		= 2.5f;
	public 	float		currentKnockdownRecoverTime	= -1f;
	public 	bool		knockdownFlyToLeft;
	private Vector3		knockdownOriPos;
	/// <summary>
	/// The animator calls come before isKnockdownFlying is set because PlayAnimatorState refuses to
	/// play while isKnockdown is true.
	/// </summary>
	public 	void 		PlayAnimGetHitKnockdown(bool toLeft,float flyMult = 1)
	{
		currentKnockdownRecoverTime	= -1f;
		twnFly.enabled 				= false;
		ResetAnimatorTrigger("Attack",true);
		ResetAnimatorTrigger("KnockdownRecover",true);

		SetAnimatorBool("isKnockdown",true,true);
		SetAnimatorTrigger("GetHitKnockdown",true);
		PlayAnimatorState("KnockdownFly",true);

		isKnockdownFlying 			= true;
		knockdownOriPos				= transform.position;
		heightLevel					= 0;
		knockdownFlyToLeft			= toLeft;

		currentFallSpeed			= 0;
		currentKnockdownFlySpeed	= knockdownFlySpeed * flyMult;
		currentKnockdownFlySpeedAdd = 0;

		isFlying					= false;
	}
	/// <summary>
	/// The base speed of 10 gains up to another 10 in proportion to the height above height0
	/// relative to the span up to height2. Halfway up, the speed is 15; at height2 it is 20.
	/// </summary>
	private float knockdownFlySpeed		{	get{ return _knockdownFlySpeed + _knockdownFlySpeed* Mathf.Abs(transform.position.y - GameManager.height0)/Mathf.Abs(GameManager.height2-GameManager.height0 );	} }

	public bool		faceEnemyBlocked;
	public void 	FaceEnemy()
	{
		// Aims 0.7 units above the enemy's pivot. When keepTrackingEnemy is off, the hip only
		// eases back to zero rotation.
		if( petOwner == null || petOwner.bcEnemy == null ) return;
		if( faceEnemyBlocked ) return;
		if( isKnockdown ) return;

		FaceTarget (petOwner.bcEnemy.transform.position + Vector3.up*0.7f, !keepTrackingEnemy );
	}
	/// <summary>
	/// A positive local x scale means facing left (see SetFacingDirection), and the scale flips
	/// only when it does not already match the target's side.
	/// </summary>
	public void 	FaceTarget(Vector3 target, bool useDefaultRotation = false)
	{
		//check flip first
		if( target.x <= transform.position.x )
		{
			if( transform.localScale.x < 0)
			{
				SetFacingDirection(true);
			}
		}
		else if( target.x > transform.position.x )
		{
			if( transform.localScale.x > 0 )
			{
				SetFacingDirection(false);
			}
		}

		//then track
		if(useDefaultRotation)
		{
			bone_hip.localRotation = Quaternion.Slerp(bone_hip.localRotation, Quaternion.Euler(0, 0, 0), Time.deltaTime * trackRotSpeed);
		}
		else
		{
			// The direction is mirrored so that Atan2 measures the angle from the facing side,
			// then it is clamped to ±45. Facing right with the target one unit right and one unit
			// up gives 45 degrees.
			Vector3 dir = transform.localScale.x < 0 ? target - transform.position : transform.position - target;
			float angle = Mathf.Clamp (Mathf.Atan2(dir.y, dir.x) * Mathf.Rad2Deg, -45, 45);

			Quaternion q = Quaternion.AngleAxis(angle, transform.localScale.x < 0 ? Vector3.back : Vector3.forward);
			// The z euler angle of q, which lies between 0 and 360, is applied as a yaw about the
			// hip's local Y axis.
			bone_hip.localRotation = Quaternion.Slerp(bone_hip.localRotation, Quaternion.Euler(0, q.eulerAngles.z, 0), Time.deltaTime * trackRotSpeed);
		}
	}

	public	void	SetFacingDirection(bool isLeft)
	{
		// Only the sign of x changes; its size and the y and z scales are kept.
		transform.localScale = new Vector3(isLeft? Mathf.Abs(transform.localScale.x) : -Mathf.Abs(transform.localScale.x)
			, transform.localScale.y
			, transform.localScale.z);
	}
	public	void	StopMoving()
	{
		isMoving = false;
	}
	public	void	MoveTo(Vector3 targetPos, int newHeightLevel = -1)
	{
		// While a non-idle clip plays, the request is dropped, not queued. A newHeightLevel of -1
		// keeps the current level.
		if( !isIdle && moveRequiresIdle )return;

		isMoving 			= true;
		targetDashPos 		= targetPos;
		if( newHeightLevel >= 0 )
			heightLevel = newHeightLevel;
	}

	public virtual void	Die()
	{
	}
	public	string	currentClipName			
	{
		get
		{
			// Reads layer 0 only and returns the first clip, or null when nothing is playing.
			AnimatorClipInfo[] clips = anim.GetCurrentAnimatorClipInfo(0);
			if (clips.Length > 0 ) {
				return clips [0].clip.name;
			} else {
				return null;
			}
		}
	}
	public 	bool 	isIdle
	{
		get{
			string currentAnim = currentClipName;
			if( currentAnim.In(idleClipNames) ) return true;
			return false;
		}
	}

	//call this method when pet is used as a filler for character
	public void Spawn()
	{
		faceEnemyBlocked	= false;

		RefreshHardPoints ();
		twnFly.enabled		= true;
	}
	public void RefreshHardPoints()
	{
		// Only the hard points this pet defines overwrite the owner's; null fields leave the
		// owner's values as they are.
		if( hardPoint_throw_T 	!= null ) 	{	petOwner.hardPoint_throw_T 	= hardPoint_throw_T;	}
		if( hardPoint_kame_T 	!= null ) 	{	petOwner.hardPoint_kame_T 	= hardPoint_kame_T;		}
		if( hardPoint_bomb_T 	!= null ) 	{	petOwner.hardPoint_bomb_T 	= hardPoint_bomb_T;		}

		if( hardPoint_throw 	!= null ) 	{	petOwner.hardPoint_throw 	= hardPoint_throw;		}
		if( hardPoint_kame 		!= null ) 	{	petOwner.hardPoint_kame 	= hardPoint_kame;		}
		if( hardPoint_bomb 		!= null ) 	{	petOwner.hardPoint_bomb 	= hardPoint_bomb;		}
	}
	public void RefreshScatterAnimRot()
	{
		// Uses the transformed throw point while the owner is transformed and one exists;
		// otherwise it uses the normal point. If neither exists, nothing is reparented.
		if( petOwner.isOnTrans && hardPoint_throw_T != null )
		{
			petOwner.scatterAimRot.SetParent(hardPoint_throw_T);			petOwner.scatterAimRot.ZeroToParent(true,true,true);
		}
		else if( hardPoint_throw != null )
		{
			petOwner.scatterAimRot.SetParent(hardPoint_throw);			petOwner.scatterAimRot.ZeroToParent(true,true,true);
		}
	}

	public void	onIdle()
	{
		faceEnemyBlocked	= false;
		// Snaps the hip straight at once, unlike the eased reset in FaceTarget.
		bone_hip.localRotation = Quaternion.Euler(0, 0, 0);
	}

	public void SetAnimatorBool(string name, bool val, bool isOwn = false)
	{
		// An outside call passes only when the whitelist is empty or names this parameter; isOwn
		// skips the check.
		if( !isOwn && ownerAnimParams.Length > 0 && !ownerAnimParams.In(name) ) return;
		anim.SetBool(name, val);
	}
	public void SetAnimatorInteger(string name, int val, bool isOwn = false)
	{
		if( !isOwn && ownerAnimParams.Length > 0 && !ownerAnimParams.In(name) ) return;
		anim.SetInteger(name, val);
	}
	public void SetAnimatorFloat(string name, float val, bool isOwn = false)
	{
		if( !isOwn && ownerAnimParams.Length > 0 && !ownerAnimParams.In(name) ) return;
		anim.SetFloat(name, val);
	}

	public void PlayAnimatorState(string name, bool isOwn = false)
	{
		// The knockdown check comes first, so even the pet's own calls cannot change state during
		// a knockdown.
		if( isKnockdown ) return;
		if( !isOwn && ownerAnimClones.Length > 0 && !ownerAnimClones.In(name) ) return;
		anim.Play(name);
	}
	public void SetAnimatorTrigger(string name, bool isOwn = false)
	{
		if( !isOwn && ownerAnimParams.Length > 0 && !ownerAnimParams.In(name) ) return;
		anim.SetTrigger(name);
	}
	public void ResetAnimatorTrigger(string name, bool isOwn = false)
	{
		if( !isOwn && ownerAnimParams.Length > 0 && !ownerAnimParams.In(name) ) return;
		anim.ResetTrigger(name);
	}
	//flags for blocker animator to leave and refresh their states
	public void ResetBlockerAnimTriggers() 
	{
		//required to reset
		ResetAnimatorTrigger("FireSkillDone",		false);
		ResetAnimatorTrigger("FireSkill",			false);
		ResetAnimatorTrigger("FireSkillPre",		false);
		// Uses the default isOwn of false, so the same whitelist applies as for its neighbours.
		ResetAnimatorTrigger("FocusEnd");
		ResetAnimatorTrigger("CancelCharging",		false);
		ResetAnimatorTrigger("KnockdownRecover",	false);
		ResetAnimatorTrigger("dashFinish",			false);
		SetAnimatorBool("isKnockdown",false);
	}

	/// <summary>
	/// Toggles only the transformed renderers, picks the matching hip bone if one is assigned, and
	/// swaps which fly effect object is active. This version always returns false.
	/// </summary>
	public virtual bool DoTransformation(bool toNormal = false)
	{
		if( !toNormal )
		{
			//do pet trans
			if( meshRenderersT != null )
			{
				for( int i=0;i<meshRenderersT.Length;i++ )
					meshRenderersT[i].gameObject.SetActive(true);
			}
			if( bone_hip_T != null )
			{
				bone_hip = bone_hip_T;
			}

			if( effectFly_T != null )
			{
				effectFly_T.gameObject.SetActive(true);
				if( effectFly != null )
					effectFly.gameObject.SetActive(false);
			}
		}
		else
		{
			//back to normal
			if( meshRenderersT != null )
			{
				for( int i=0;i<meshRenderersT.Length;i++ )
					meshRenderersT[i].gameObject.SetActive(false);
			}
			if( bone_hip_N != null )
			{
				bone_hip = bone_hip_N;
			}

			if( effectFly_T != null )
			{
				effectFly_T.gameObject.SetActive(false);
				if( effectFly != null )
					effectFly.gameObject.SetActive(true);
			}
		}
		return false;
	}

	public void RefreshAnimLayerWeight()
	{
		// Layer 0 holds the normal look and layer 1 the transformed one; an animator with a single
		// layer is left alone.
		if( anim.layerCount > 1 )
		{
			if( petOwner.isOnTrans )
			{
				anim.SetLayerWeight(0, 0);
				anim.SetLayerWeight(1, 1);
			}
			else
			{
				anim.SetLayerWeight(0, 1);
				anim.SetLayerWeight(1, 0);
			}
		}
	}

	public virtual void OnOwnerKnockdown(bool toLeft,float flyMult = 1)
	{
		// Follows the owner into a knockdown with 1.2 times the owner's fly multiplier, either
		// when configured to or whenever the owner is dead.
		if( knockdownWithOwner || petOwner.isDead )
		{
			PlayAnimGetHitKnockdown(toLeft, flyMult*1.2f);
		}
	}
	public virtual void OnOwnerKnockdownRecover ()
	{
	}
}
