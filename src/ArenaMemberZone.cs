/*
 * Shows one collapsible zone of the arena ranking. It creates a row per member from itemPrefab
 * under itemContainer and remembers which row belongs to the local user. It resizes its panel
 * between a collapsed height and a full height. The collapsed height is the header, plus one row
 * if the user is in the zone. The full height is the header plus every row. SetHeight returns the
 * part of the offered height it did not use, so the caller can pass the rest on to the next zone.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using static ExtensionMethods;

public class ArenaMemberZone : ListBase
{
    public static float headerHeight = 71;
    public static float entryHeight = 94;

    public GameObject objSelected;

    public Text txtTitle;
    public Image imgZoneIcon;
    public Image imgRankIcon;

    public ListBase listRewards;
    public ScrollRect scrollRect;

    public RectTransform rtAll;

    public int myUserIndex = -1;



    public List<ListItem_ArenaMember> arenaListItems;
    public List<ArenaMember> membersData;


    /// <summary>
    /// Works before any list has been rendered, because a null row list is skipped.
    /// </summary>
    public void RemoveAllItems()
    {
        if (arenaListItems != null)
            foreach (ListItem_ArenaMember lItem in arenaListItems)
                Destroy(lItem.gameObject);

        membersData = null;
        arenaListItems = null;
        myUserIndex = -1;
    }
    public void RenderListArena(List<ArenaMember> members)
    {
        // Old rows are destroyed first, so rendering again does not stack duplicate rows.
        RemoveAllItems();

        membersData = members;
        arenaListItems = new List<ListItem_ArenaMember>();

        int i = 0;
        foreach (ArenaMember member in members)
        {
            ListItem_ArenaMember listItem = Instantiate(itemPrefab).GetComponent<ListItem_ArenaMember>();
            listItem.transform.SetParent(itemContainer);
            listItem.transform.localScale = Vector3.one;

            listItem.RenderArenaItem(member);
            arenaListItems.Add(listItem);

            // If the user appears more than once, the last matching index is kept.
            if (member.userId == FirebaseMP.myUser.userId)
                myUserIndex = i;
            i++;
        }
    }

    public float SetHeight(float height, bool forced = false)
    {
        float ret = height;
        
        float minHeight = myUserIndex < 0 ? headerHeight : headerHeight + entryHeight;
        // Example: the user is present and there are 5 members, so the range is 165 (71+94) to 541
        // (71+94×5).
        float maxHeight = membersData != null ? headerHeight + entryHeight * membersData.Count : minHeight;

        if (!forced)
            height = Mathf.Clamp(height, minHeight, maxHeight);
        
        rtAll.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, height);

        // Returns the offered height minus the height set. With the range above, an offer of 600
        // sets 541 and returns 59, and an offer of 100 sets 165 and returns -65. When forced, the
        // height is not clamped and the return is 0.
        return ret - height;
    }

    public float GetCollapsedHeight()
    {
        return myUserIndex < 0 ? headerHeight : headerHeight + entryHeight;
    }
}
