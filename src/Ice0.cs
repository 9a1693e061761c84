/*
 * Ice0 character that shows animation layer 2 only while a flying medium attack is charging or
 * releasing from skill slot 2. While transformed, its attack boxes teleport their owner on hit,
 * and each attack adds slow motion and a camera dim.
 */
using UnityEngine;

public class Ice0 : BaseCharacter {

    protected override void RefreshAnimLayerWeight()
    {
        base.RefreshAnimLayerWeight();

        if (isFlying)
        {
            if (isChargingMedium || isReleasingMedium || currentClipName.Contains("SpiritBomb_"))
            {
                if (SelectedSkillSlot == 2)
                {
                    animator.SetLayerWeight(2, 1);
                    // Returning here stops the reset below from clearing the weight that was just
                    // set.
                    return;
                }
            }
        }

        animator.SetLayerWeight(2, 0);
    }

    public override bool DoTransformation(bool toNormal = false, bool isInstant = false)
    {
        // Sets the teleport flag before the base transformation runs. Returning to normal turns it
        // off again.
        if(toNormal)
        {
            for (var i = 0; i < attackBoxes.Length; i++)
                attackBoxes[i].teleportOwnerOnHit = false;
        }
        else
        {
            for (var i = 0; i < attackBoxes.Length; i++)
                attackBoxes[i].teleportOwnerOnHit = true;
        }

        return base.DoTransformation(toNormal, isInstant);
    }

    public override void Attack()
    {
        base.Attack();

        if(isOnTrans)
        {
            GameManager.instance.PlaySlowMotionEffect(0.1f, 1f);
            CameraFollow.instance.Dim(true, 0.2f, 0.2f);
        }
    }
}
