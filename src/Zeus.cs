/*
 * A character that hides its beam animator when it spawns and after medium skills.
 */
using EvneLin;
using UnityEngine;

public class Zeus : BaseCharacter
{
    public LineBeamAnimator lbaUltiHands;
    public override void Spawn()
    {
        base.Spawn();

        if(lbaUltiHands != null)
        {
            lbaUltiHands.gameObject.SetActive(false);
        }
    }

    protected override void Update()
    {
        base.Update();

        if (isDead)
            return;
    }


    public override void UseSkillMedium(float mult, SkillData skd = null, Transform hardPoint = null)
    {
        base.UseSkillMedium(mult, skd, hardPoint);


        // A medium skill hides the beam unless the skill used (skd, else skillDataSmall) is of type
        // "ulti"; the null and active checks skip a missing or already hidden beam.
        if (lbaUltiHands != null && lbaUltiHands.gameObject.activeSelf && (skd ?? skillDataSmall).type != "ulti")
        {
            lbaUltiHands.gameObject.SetActive(false);
        }

    }
}
