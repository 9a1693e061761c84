/*
 * Stacks the zone panels in one fixed-height area and drives them from srDummy, a single scroll
 * view whose content height is the total number of member rows. Awake creates the zones.
 * RenderLists fills them, numbers rows across all zones and sizes the srDummy content. Each scroll
 * of srDummy calls RefreshScroll, which turns the scroll position into a row index. It then finds
 * the zone holding that row and either selects that zone or scrolls the zone's own list. Setting
 * selectedZoneIndex gives the chosen zone the spare height, shrinks the others to fit and restacks
 * them. RefreshScroll reads listsData, which only RenderLists sets.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using static ExtensionMethods;
using static EvneLin.Utils;

public class ArenaMemberZoneGroup : MonoBehaviour {

    /// <summary>
    /// RenderLists uses one name and one zone per list it is given, so that array must not have
    /// more entries than there are names and zones.
    /// </summary>
    public static string[] zoneNames = new string[] { "PROMOTION ZONE", "RETENTION ZONE", "REGELATION ZONE" };

    public int zoneCount = 3;
    public int zoneGap = 5;

    public ScrollRect srDummy;

    public GameObject prefabZoneList;


    public List<ArenaMemberZone> zones;

    public Transform zoneContainer;
    public RectTransform rtAll;

    /// <summary>
    /// Starts at 0, so the first assignment turns off zone 0's marker before turning on the new
    /// one.
    /// </summary>
    int _selectedZoneIndex;

    int entryCount = 0;

    List<ArenaMember>[] listsData;

    private void Awake()
    {
        srDummy.onValueChanged.AddListener(OnValueChanged_srDummy);

        zones = new List<ArenaMemberZone>();
        for (int i = 0; i < zoneCount; i++)
        {
            ArenaMemberZone am = Instantiate(prefabZoneList).GetComponent<ArenaMemberZone>();
            am.transform.SetParent(zoneContainer);
            am.transform.ZeroToParent();

            am.gameObject.SetActive(true);
            zones.Add(am);
        }
    }
    public int selectedZoneIndex
    {
        get { return _selectedZoneIndex; }
        set
        {
            if (_selectedZoneIndex >= 0)
                zones[_selectedZoneIndex].objSelected.SetActive(false);

            _selectedZoneIndex = value;
            zones[_selectedZoneIndex].objSelected.SetActive(true);

            if (_selectedZoneIndex == 0)
                if (zones[_selectedZoneIndex].membersData != null)
                    if (zones[_selectedZoneIndex].membersData.Count > 0)
                    {
                        Debug.Log("ZONE 0");
                    }

            bool myIndexFound = zones[_selectedZoneIndex].myUserIndex >= 0;

            // Subtracts the header and gap of every other zone from the total height. When the
            // user is not in the selected zone, one more row height is also held back. Example: a
            // height of 800 with 3 zones and a gap of 5 gives 800-76×2=648 if the user is found,
            // otherwise 554.
            float heightLeft =
                myIndexFound ? rtAll.rect.height - (ArenaMemberZone.headerHeight + zoneGap) * (zones.Count - 1) :
                rtAll.rect.height - ArenaMemberZone.entryHeight - (ArenaMemberZone.headerHeight + zoneGap) * (zones.Count - 1);

            // The selected zone takes what fits in its range and returns the rest. With 5 rows and
            // the user present (a maximum of 541), an offer of 648 leaves 107.
            heightLeft = zones[_selectedZoneIndex].SetHeight(heightLeft, false);

            // Each other zone is offered its collapsed height plus whatever is left, so the
            // remainder goes to the first zone in walk order that can use it. When the last zone
            // is selected, the walk runs bottom-up, starting with the zone just above it.
            if (_selectedZoneIndex == zones.Count - 1)
            {
                for (int i = zones.Count - 1; i >= 0; i--)
                {
                    if (i != _selectedZoneIndex)
                        heightLeft = zones[i].SetHeight(heightLeft + zones[i].GetCollapsedHeight(), false);
                }
            }
            else
            {
                for (int i = 0; i < zones.Count; i++)
                {
                    if (i != _selectedZoneIndex)
                        heightLeft = zones[i].SetHeight(heightLeft + zones[i].GetCollapsedHeight(), false);
                }
            }

            // Positions the zones top-down: each one sits below the previous one's height plus
            // zoneGap.
            float top = 0;
            foreach (ArenaMemberZone am in zones)
            {
                Vector2 temp = am.rtAll.anchoredPosition;
                temp.y = top;
                am.rtAll.anchoredPosition = temp;

                top -= (am.rtAll.rect.height + zoneGap);
            }
            
        }
    }

    public void RefreshScroll()
    {
        // t is the row at the top of the view: position 1 gives 0 and position 0 gives entryCount.
        // With 10 rows and a position of 0.65, t=3.5 and iValue=4.
        float t = (1 - srDummy.verticalNormalizedPosition) * entryCount;
        int iValue = Mathf.RoundToInt(t);

        int nowIndex = 0;

        int tempSelectedZoneIndex = selectedZoneIndex;
        float tempSelectedZoneFactor = 0;

        // Row counts are added up across non-empty lists. With sizes 3, 5 and 2 and t=3.5, zone 1
        // matches at nowIndex 8, with a factor of (8-3.5)/5=0.9. If no zone matches, the selection
        // stays and the factor is 0.
        for (int i = 0; i < listsData.Length; i++)
            if (listsData[i] != null && listsData[i].Count > 0)
            {
                nowIndex += listsData[i].Count;
                if (iValue < nowIndex)
                {
                    tempSelectedZoneIndex = i;
                    tempSelectedZoneFactor = (nowIndex - t) / listsData[i].Count;
                    break;
                }
            }

        // A change of zone only redoes the layout; the zone's own scroll position is set only on a
        // call where the zone did not change.
        if (tempSelectedZoneIndex != selectedZoneIndex)
        {
            selectedZoneIndex = tempSelectedZoneIndex;
        }
        else
        {
            zones[selectedZoneIndex].scrollRect.verticalNormalizedPosition = tempSelectedZoneFactor;
        }
    }

    void OnValueChanged_srDummy(Vector2 val)
    {
        RefreshScroll();
    }

    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    public void RenderLists(List<ArenaMember>[] listsData, UnityAction<string> OnUseItem)
    {
        this.listsData = listsData;

        // Per-zone capacities, shown beside each zone's member count in its title.
        int[] zoneLimits = FirebaseMP.GetZoneLimits(FirebaseMP.selectedRankType);

        entryCount = 0;
        for (int i = 0; i < listsData.Length; i++) {
            zones[i].txtTitle.text = zoneNames[i];

            // A null list empties that zone but keeps its title.
            if (listsData[i] != null)
            {
                entryCount += listsData[i].Count;

                zones[i].RenderListArena(listsData[i]);
                zones[i].txtTitle.text += "   (" + listsData[i].Count + "/" + zoneLimits[i] + ")";

                // Clicking a row passes that row's member userId to OnUseItem.
                foreach (ListItem_ArenaMember lArena in zones[i].arenaListItems)
                    AddTriggerListener(lArena.gameObject, EventTriggerType.PointerClick, OnUseItem, lArena.mem.userId);
            }
            else
                zones[i].RemoveAllItems();
        }

        // Row numbers continue across zones in zone order, so ranks run from 1 to N over the whole
        // ranking.
        int globalIndex = 0;

        foreach (ArenaMemberZone zone in zones)
            if (zone.arenaListItems != null)                
                foreach (ListItem_ArenaMember listItem in zone.arenaListItems)
                {
                    globalIndex++;
                    listItem.txtIndex.text = globalIndex.ToString();
                }

        

        // The srDummy content is one row height per member, so its scroll range covers every row
        // across all zones.
        srDummy.content.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, entryCount * ArenaMemberZone.entryHeight);

        // Applies the selection and layout for the new data right away, without waiting for a
        // scroll.
        RefreshScroll();

    }

    public void SnapTo(RectTransform target, RectTransform contentPanel, ScrollRect scrollRect)
    {
        // Layout is forced first so the positions read below are current.
        Canvas.ForceUpdateCanvases();
        // Moves the content so the target's position lines up with the scroll rect's local origin.
        contentPanel.anchoredPosition =
                (Vector2)scrollRect.transform.InverseTransformPoint(contentPanel.position)
                - (Vector2)scrollRect.transform.InverseTransformPoint(target.position);
    }

}
