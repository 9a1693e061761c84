/*
 * Launches a pooled dragon effect in place of a visible projectile. Before launch it readies the
 * effect, hides its own model and sets crit rules, and each frame afterwards it points the dragon
 * at the end of the beam line.
 */
using UnityEngine;
using EvneLin;

public class Ulti_Fire0 : SkillProjectile
{
    public KameDragon kameDragon;
    public string addTname = "Mini Kame 2 T Add";

    public Ulti_Fire0()
    {
    }

    public override float GetLaunchDelay(Vector3 direction)
    {
        if(kameDragon == null)
        {
            kameDragon = PoolManager.GetObject("Prefabs/Effects/" + addTname, true).GetComponent<KameDragon>();
        }

        // Toggling off and then on reruns the pooled object's enable logic even when it was
        // already active.
        kameDragon.gameObject.SetActive(false);
        kameDragon.gameObject.SetActive(true);
        kameDragon.transform.SetParent(GameManager.instance.projectileContainer);
        kameDragon.transform.position = transform.position;
        kameDragon.StartMoving(direction);

        GameManager.instance.PlaySlowMotionEffect(0.1f, 1f);
        CameraFollow.instance.Dim(true, 0.4f, 0.4f);

        float ret = 0.04f;

        model.SetActive(false);
        // Crit is forced only while owner.usedTransSkill is false, at a 1.25 multiplier.
        isForceCrit = !owner.usedTransSkill;
        frcCritMult = 1.25f;
        addsOwnerUltiCharge = false;

        return ret;
    }
    protected override void Update()
    {
        base.Update();

        if(beamLine != null && kameDragon != null)
        {
            kameDragon.targetPos = beamLine.endPos;
        }
    }
}
