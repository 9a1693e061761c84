/*
 * Relays calls into delegate fields that other code assigns. Each public On method calls its
 * matching delegate with the same argument, and does nothing when no handler is set, so calls
 * before subscription are harmless. SetPos moves the parent object by an offset read from a
 * comma-separated string. The offset is measured from the parent's local position captured in
 * Awake, so repeated calls replace the offset instead of adding to it.
 */
using UnityEngine;

public class BaseCharEvent : MonoBehaviour {

    public delegate void EventForceFireSkill(string skillId);
    public EventForceFireSkill onForceFireSkill;

    /// <summary>
    /// Callers that omit the index pass -1 through to the handler unchanged.
    /// </summary>
    public delegate void EventFireSkillFinish(int index = -1);
    public EventFireSkillFinish onFireSkillFinish;

    public delegate void EventStartEffectSlash(int index = 0);
    public EventStartEffectSlash onStartEffectSlash;

    public delegate void EventFinishEffectSlash(int index = 0);
    public EventFinishEffectSlash onFinishEffectSlash;

    public delegate void EventLaunchBombFinish();
    public EventLaunchBombFinish onLaunchBombFinish;
    
    public delegate void EventBlockEnd();
    public EventBlockEnd onBlockEnd;

    public delegate void EventKnockdownStart();
    public EventKnockdownStart onKnockdownStart;

    public delegate void EventKnockdownEnd();
    public EventKnockdownEnd onKnockdownEnd;

    public delegate void EventOnFire(int index = -1);
    public EventOnFire onFire;

    public delegate void EventOnFinishKameFire();
    public EventOnFinishKameFire onFinishKameFire;

    public delegate void EventOnFinish1Throw();
    public EventOnFinish1Throw onFinish1Throw;

    public delegate void EventOnAttack(int frame);
    public EventOnAttack onAttack;

    public delegate void EventOnAttackStart(int frame);
    public EventOnAttack onAttackStart;

    public delegate void EventStopBeamFollow();
    public EventStopBeamFollow onStopBeamFollow;

    /// <summary>
    /// Parent's local position at Awake; it is the fixed base for every SetPos offset.
    /// </summary>
    Vector3 parentOriPos;

    void Awake()
    {
        // The object must have a parent when it wakes, because transform.parent is read here
        // without a check.
        parentOriPos = transform.parent.localPosition;
    }

    public void OnStopBeamFollow()
    {
        // The null test matters because invoking a delegate field with no subscribers throws a
        // NullReferenceException.
        if (onStopBeamFollow != null)
        {
            onStopBeamFollow();
        }
    }

    public void OnForceFireSkill(string skillId)
    {
        if (onForceFireSkill != null)
        {
            onForceFireSkill(skillId);
        }
    }

    public void OnFireSkillFinish(int index = -1)
    {
        if (onFireSkillFinish != null)
        {
            onFireSkillFinish(index);
        }
    }

    public void OnStartEffectSlash(int index = 0)
    {
        if (onStartEffectSlash != null)
        {
            onStartEffectSlash(index);
        }
    }

    public void OnFinishEffectSlash(int index = 0)
    {
        if (onFinishEffectSlash != null)
        {
            onFinishEffectSlash(index);
        }
    }

    public void OnLaunchBombFinish()
    {
        if (onLaunchBombFinish != null)
        {
            onLaunchBombFinish();
        }
    }

    public void OnBlockEnd()
    {
        if (onBlockEnd != null)
        {
            onBlockEnd();
        }
    }

    public void OnKnockdownStart()
    {
        if (onKnockdownStart != null)
        {
            onKnockdownStart();
        }
    }

    public void OnKnockdownEnd()
    {
        if (onKnockdownEnd != null)
        {
            onKnockdownEnd();
        }
    }

    public void OnFire(int index = -1)
    {
        if (onFire != null)
        {
            onFire(index);
        }
    }

    public void OnFinishKameFire()
    {
        if (onFinishKameFire != null)
        {
            onFinishKameFire();
        }
    }

    public void OnFinish1Throw()
    {
        if (onFinish1Throw != null)
        {
            onFinish1Throw();
        }
    }

    public void OnAttack(int frame)
    {
        if (onAttack != null)
        {
            onAttack(frame);
        }
    }

    public void OnAttackStart(int frame)
    {
        if (onAttackStart != null)
        {
            onAttackStart(frame);
        }
    }

    /// <summary>
    /// Needs at least three comma-separated numbers, and the first one is ignored. For "0,3.5,2"
    /// the parent moves to the stored position plus (-2, 3.5, 0): the third field is negated into x
    /// and the second becomes y.
    /// </summary>
    public void SetPos(string pos)
    {
        string[] nums = pos.Split(',');
        // InvariantCulture makes '.' the decimal separator whatever the machine's locale.
        transform.parent.localPosition = parentOriPos + new Vector3(-(float.Parse(nums[2], System.Globalization.CultureInfo.InvariantCulture)), float.Parse(nums[1], System.Globalization.CultureInfo.InvariantCulture));
    }

    void Start () {

	}
	
	void Update () {
		
	}
    
}
