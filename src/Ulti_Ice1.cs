/*
 * Runs a hook ultimate. When launched, the projectile subscribes to the owner being attacked. On
 * hitting the enemy it hooks them and waits for their hook-end event before triggering the
 * follow-up animation. A chain beam, kept outside this object's hierarchy, links the owner's ulti
 * hardpoint to the enemy's hip and is hidden if the owner is attacked.
 */
using UnityEngine;
using EvneLin;

public class Ulti_Ice1 : SkillProjectile
{
    public Color hookTextColor;
    public Renderer meshRenderer;
    public LineBeamAnimator chain;

    public Ulti_Ice1()
    {
    }

    bool canTP;
    int hitCount;
    bool hookSuccessful;

    protected override void OnEnable()
    {
        base.OnEnable();
        hookSuccessful = false;
        chain.gameObject.SetActive(false);
    }

    protected override void Awake()
    {
        base.Awake();
        // Moving the chain under the projectile container detaches it from this object, which is
        // why OnDestroy destroys it separately.
        chain.transform.SetParent(GameManager.instance.projectileContainer);
    }

    private void onGettingAttacked()
    {
        chain.gameObject.SetActive(false);
        owner.onGettingAttacked -= onGettingAttacked;
    }

    public override void ActualAttack()
    {
        base.ActualAttack();
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        // A miss ends the attack and returns the owner to idle. Removing OnHookEnds is harmless
        // when it was never added.
        if (!hookSuccessful)
        {
            owner.StopAllActions(false);
            owner.SetIdle();
            owner.bcEnemy.onHookEnds -= OnHookEnds;
            owner.onGettingAttacked -= onGettingAttacked;
        }
    }

    protected override void Update()
    {
        base.Update();
    }

    public override void Launch(Vector3 direction, bool showMuzzle = true)
    {
        base.Launch(direction, showMuzzle);

        owner.onGettingAttacked += onGettingAttacked;
    }

    public override void OnHitEnemy()
    {
        base.OnHitEnemy();

        hookSuccessful = true;
        owner.bcEnemy.SetHooked();
        owner.bcEnemy.onHookEnds += OnHookEnds;
        owner.bcEnemy.hookEndDist = hookEndDistance;

        owner.bone_hip.localRotation = BaseCharacter.defaultHipRot;
        owner.animChargeContainer.localRotation = BaseCharacter.oriAnimChargeRot;

        // The fire position is set 2 units against the owner's facing: +2 when localScale.x is
        // negative, -2 otherwise.
        owner.targetFirePos = owner.transform.position + Vector3.right * (owner.transform.localScale.x < 0 ? 2 : -2);
        GameManager.instance.PlaySlowMotionEffect(0.1f,0.8f);
        CameraFollow.instance.Dim(true, 0.2f, 0.15f);

        chain.gameObject.SetActive(true);
        chain.startObj = owner.hardPoint_ulti;
        chain.endObj = owner.bcEnemy.bone_hip;
    }

    public void OnHookEnds()
    {
        owner.bcEnemy.onHookEnds -= OnHookEnds;
        owner.SetAnimatorTrigger("UseUlti1");
        // Reuses the attacked handler to hide the chain and drop that subscription.
        onGettingAttacked();
        GameManager.instance.PlaySlowMotionEffect(0.5f, 0.8f);
        CameraFollow.instance.Dim(true, 0.2f, 0.15f);
    }

    void OnDestroy()
    {
        if (chain != null)
        {
            Destroy(chain.gameObject);
        }
    }
}
