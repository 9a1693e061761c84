using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

// One zone of the arena screen (promotion, retention or demotion): the rewards for ending the season in it, how many it
// holds, and the rows (FormArena's CardUser rows) of the members in it.
public class TableArena : MonoBehaviour
{
    public Image imagBase;
    public Transform listReward;
    public GameObject frameTableObj;
    public Text amountUser;
    public Image iconRep;
    public Text txtGold;
    public Text txtDiamond;
    public Text txtRep;
    // How many the zone holds; below 0 for the zone that takes everyone left.
    public int maxUser;

    // The members, best first, whose places in the whole arena start after startIndex others.
    public void RenderList(List<ArenaMember> members, int startIndex)
    {
        CardUser[] cards = FormArena.instance.listUser3;
        for (int i = 0; i < members.Count && startIndex + i < cards.Length; i++)
        {
            ArenaMember member = members[i];
            CardUser card = cards[startIndex + i];
            card.transform.SetParent(transform);
            card.transform.SetAsLastSibling();

            card.idAccount = member.userId;
            card.sttUser.text = (startIndex + i + 1).ToString();
            card.nameUser.text = member.name;
            card.rankPointUser.text = member.ammr.ToString();
            FirebaseMP.ShowAvatar(card.imageUser, member.avaId);

            card.itemBuff.SetActive(member.positiveBuffs != null && member.positiveBuffs.ContainsKey(ArenaBuffId.cloak.ToString()));
            List<string> debuffs = member.negativeBuffs == null ? new List<string>() : new List<string>(member.negativeBuffs.Keys);
            for (int j = 0; j < card.itemDebuff.Length; j++)
            {
                bool carried = j < debuffs.Count;
                card.itemDebuff[j].gameObject.SetActive(carried);
                if (carried)
                    card.itemDebuff[j].sprite = Resources.Load<Sprite>("Prefabs/GUI2/ItemIcons/" + debuffs[j]);
                if (j < card.itemDebuffBase.Length && carried)
                    card.itemDebuffBase[j].gameObject.SetActive(true);
            }
        }
        amountUser.text = maxUser >= 0 ? members.Count + "/" + maxUser : members.Count.ToString();
    }
}
