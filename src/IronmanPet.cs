/*
 * Pet that turns weapon indicators on or off as the skill charge changes, and moves its inner
 * animation container between normal and transformed poses.
 */
using UnityEngine;

public class IronmanPet : BasePet {

    public GameObject[] weapon2indicators;

    public Transform animInnerContainer;
    public Transform innerAnimPosN;
    public Transform innerAnimPosT;

    public override void SetSkillCharge(float val)
    {
        // Compares against the stored charge before base.SetSkillCharge updates it, so the
        // indicators refresh only when the whole number changes.
        if((int)val != (int)skillCharge)
        {
            if(petOwner.skillDataSmall != null && petOwner.skillDataSmall.type == "kame")
            {
                for(var i = 0; i < weapon2indicators.Length; i++)
                {
                    // Indicator i is shown while the charge is above i. For example, a charge of
                    // 2.5 shows indicators 0, 1 and 2.
                    weapon2indicators[i].SetActive(val > i);
                }
            }
            else
            {
                foreach (var m in weapon2indicators)
                    m.SetActive(false);
            }
        }

        base.SetSkillCharge(val);
    }

    public override bool DoTransformation(bool toNormal = false)
    {
        if(!toNormal)
        {
            animInnerContainer.localPosition = innerAnimPosT.localPosition;
        }
        else
        {
            animInnerContainer.localPosition = innerAnimPosN.localPosition;
        }

        return base.DoTransformation(toNormal);
    }
}
