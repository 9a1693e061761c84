/*
 * Hands the toxic ultimate to the owner as a repeating sub-skill. After the base launch, the owner
 * fires seven shots 0.2 s apart from its original fire position with a one-unit sideways offset,
 * while this object disables itself at once.
 */
using UnityEngine;
using EvneLin;

public class Ulti_Toxic0 : SkillBomb
{
    [Header("ULTI TOXIC0")]
    public string ulti_subSkillId = "Ulti_Toxic0_sub";
    public float ulti_timePerShot = 0.2f;
    public int ulti_shotCount = 7;
    public float ulti_offset = 1;

    public Ulti_Toxic0()
    {
    }

    public override void Launch(Vector3 direction, bool showMuzzle = true)
    {
        base.Launch(direction, showMuzzle);

        owner.StartRepeatSkill(ulti_subSkillId, ulti_timePerShot, ulti_shotCount, owner.oriFirePos, new Vector2(ulti_offset,0),3f);

        gameObject.SetActive(false);
        CameraFollow.instance.Dim(true,0.4f,1.2f);
        GameManager.instance.PlaySlowMotionEffect(0.1f,0.8f);
    }
}
