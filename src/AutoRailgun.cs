/*
 * A stationary, immortal enemy fires only charged medium shots at any range, steered by an
 * AIController it adds to itself. Awake fixes its abilities and tracking, and Start spawns it,
 * hides its hit box, makes char0 its enemy and sets up the AI. Charging hides the
 * picture-in-picture view and warning. Releasing swaps the aim laser's sprite and turns those
 * views back on when the laser is outside the main camera.
 */
using UnityEngine;

#region libs
#endregion


public class AutoRailgun : BaseCharacter
{
    public Camera camRailgun;
    public Sprite sprLaserTrack;
    public Sprite sprLaserFire;
    public SpriteRenderer aimLaser;

    /// <summary>
    /// The flags are assigned before base.Awake is called, so they are already in place when the
    /// base setup runs.
    /// </summary>
    protected override void Awake()
    {
        isProtected = true;
        teamId = 2;
        canMove = false;
        ignoreRangeRestriction = true;
        canSkill0 = false;
        canSkill2 = false;
        canShield = false;
        setCamTargetOnSpawn = false;
        instantTracking = false;
        trackingSpeed = 0.05f;
        trackingRecoverSpeed = 0.1f;
        isTransUnlocked = false;
        isImmortal = true;
        canBeHooked = false;
        base.Awake();
    }

    protected override void Start()
    {
        base.Start();

        bcEnemy = GameManager.instance.char0;

        heroStats = GameManager.char1stats;
        Spawn();
        // This comes after Spawn, because a spawn that turns the hit box on (as
        // BaseDestructible.Spawn does) would otherwise leave it hittable.
        hitBox.enabled = false;

        myAI = gameObject.AddComponent<AIController>();

        myAI.minOffensePrio = 1;
        myAI.targetBC = this;
        myAI.ApplyDifLevel(5, true);
        // The flags below are set after ApplyDifLevel and InitAI, so they overwrite any values
        // those calls chose.
        myAI.InitAI(false);

        myAI.canShootAtAnyRange = true;
        myAI.canUseSkill1 = false;
        myAI.canUseSkill3 = false;
        myAI.enableMelee = false;
        myAI.canUseShield = false;
        myAI.canUseHeavy = false;
        myAI.canDefMultiKnockdown = false;
        myAI.alwaysMaxCharge = true;
    }

    public override void StartChargingMedium()
    {
        base.StartChargingMedium();

        // The laser is the first SpriteRenderer under the first medium charge object and may be
        // null.
        aimLaser = mediumCharge[0].gameObject.GetComponentInChildren<SpriteRenderer>();
        if (aimLaser != null)
        {
            aimLaser.sprite = sprLaserTrack;
        }

        GameManager.instance.camPIP.gameObject.SetActive(false);
        GameManager.instance.objWarningPIP.gameObject.SetActive(false);

        camRailgun.gameObject.SetActive(false);
    }

    public override void ReleaseMedium(bool isAutoAim)
    {
        base.ReleaseMedium(isAutoAim);

        if (aimLaser != null)
        {
            aimLaser.sprite = sprLaserFire;
        }

        // The Vector2(2, 2) is passed as the margin for the outside-camera test.
        if (aimLaser != null && CameraFollow.IsOutsideCam(aimLaser.transform.position, new Vector2(2, 2)))
        {
            camRailgun.gameObject.SetActive(true);
            GameManager.instance.camPIP.gameObject.SetActive(true);
            GameManager.instance.objWarningPIP.gameObject.SetActive(true);
        }

    }
}
