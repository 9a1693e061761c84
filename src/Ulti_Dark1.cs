/*
 * Fires the dark ultimate as a closing ring of projectiles. After the base attack, a coroutine
 * spawns mirrored pairs from cached arc points around this bomb, each aimed back at its centre,
 * and adds one stronger projectile near the end. The volley is bracketed by camera dimming and two
 * slow-motion effects.
 */
using UnityEngine;
using System.Collections;
using EvneLin;

public class Ulti_Dark1 : SkillBomb
{
    Vector2[] sk1points;
    float radius = 3.5f;
    int skill1shots = 14;

    public Ulti_Dark1()
    {
    }

    /// <summary>
    /// Builds the arc offsets once and caches them, so later calls return early. With 14 shots it
    /// makes 7 points. 180 / 8 is integer division, so the step is 22 and the angles run -158,
    /// -136, up to -26, each passed to Utils.PointOnArc with radius 3.5.
    /// </summary>
    void CalcCircle()
    {
        if (sk1points != null)
        {
            return;
        }

        sk1points = new Vector2[skill1shots / 2];

        float angleStep = 180 / (sk1points.Length + 1);

        for(int j = 0; j < sk1points.Length; j++)
        {
            float angle = (j + 1) * angleStep - 180;
            sk1points[j] = Utils.PointOnArc(radius,angle);
        }
    }

    public override void ActualAttack()
    {
        base.ActualAttack();

        StartCoroutine(_Launch());
    }

    IEnumerator _Launch()
    {
        CalcCircle();

        CameraFollow.instance.Dim(true, 0.4f, 1.2f);
        GameManager.instance.PlaySlowMotionEffect(0.1f, 0.8f);

        SkillData sData = owner.GetSkillDataAt(0, false);

        for (int i=0;i< sk1points.Length;i++)
        {
            for (int j = 0; j < 2; j++)
            {
                SkillProjectile sp = owner.CreateSkillMediumProjectile(sData);
                // j == 0 uses the point as it is and j == 1 mirrors its x offset, so each step
                // spawns a left and right pair at the same height.
                sp.transform.position = new Vector3(transform.position.x + ( j == 0 ? sk1points[i].x : -sk1points[i].x) , transform.position.y + sk1points[i].y, transform.position.z);
                sp.hitType = AttackBox.HitType.Heavy;
                sp.moveSpeed = sp.skillData.moveSpeed;
                sp.spreadDir = 0;
                sp.ignoreWalls = true;
                sp.ultiChargeAddRate = 0.33f;
                sp.Launch((transform.position - sp.transform.position).normalized, true);
                sp.model.transform.rotation = Quaternion.LookRotation(sp.targetDirection);
                sp.isUlti = true;
            }

            yield return new WaitForSeconds(0.1f);
        
            // With 7 points this runs after the sixth pair's 0.1 s wait, so the extra shot leaves
            // in the same frame as, and just before, the seventh pair.
            if (i == sk1points.Length-2)
            {
                Launch3();
            }
        }

        GameManager.instance.PlaySlowMotionEffect(0.05f, 0.5f); 
    }

    void Launch3()
    {
        SkillProjectile sp = owner.CreateSkillMediumProjectile(2, true);
        // The multiplier is set two above the skill's maximum, then damage is cut to 0.66 of its
        // value, and the shot is aimed at this bomb's position.
        sp.SetMult((sp.skillData.maxMult + 2), (sp.skillData.maxMult + 2));
        sp.bombTarget = this.bombTarget;
        sp.damage *= 0.66f;
        sp.ultiChargeAddRate = 0.66f;
        sp.Launch(base.transform.position, true);
    }
}
