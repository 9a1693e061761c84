/*
 * Shows the player's arena rank ladder for the selected mode, solo or team. On enable it creates
 * one card per configured rank and moves the detailed current-rank card into the player's rank
 * slot. It then fills every card and icon and starts a once-per-second season countdown. Card
 * order in the factory's component list and sibling order in the hierarchy are kept equal, because
 * the fill loop finds cards by list position while the layout shows them by sibling position.
 */
using UnityEngine;
using System.Collections;
using System;
using UnityEngine.UI;
using LitJson;
using EvneLin;

public class PopUpArenaRank : PopUpBase2
{
    /// <summary>
    /// Index of the player's rank in the configured "rank" list, taken from GetRankIndex()[0].
    /// </summary>
    public int rankID;
    /// <summary>
    /// Sub-level within the rank, from GetRankIndex()[1]; the bar position and the I/II/III labels
    /// treat it as 0, 1 or 2.
    /// </summary>
    public int rankLevel;
    public Image[] listIconRank;
    public GameObject[] listIconRankActive;
    public Text textEndSeason;
    /// <summary>
    /// The one detailed card; every other card only gets an icon and a name.
    /// </summary>
    public CardRank cardCurrent;
    public FactoryObject listRankObj;
    static PopUpArenaRank _instance;

    public PopUpArenaRank() { }

    /// <summary>
    /// Looked up from the first object Utils.FindSceneObjectsOfTypeAll returns on first access,
    /// then cached.
    /// </summary>
    public static PopUpArenaRank instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = Utils.FindSceneObjectsOfTypeAll<PopUpArenaRank>()[0];
            }
            return _instance;
        }
    }

    public void OnEnable()
    {
        int[] rankIndex;
        if (FirebaseMP.selectedRankType == ArenaRankType.solo)
        {
            rankIndex = FirebaseMP.myUser.soloStats.GetRankIndex();
        }
        else
        {
            rankIndex = FirebaseMP.myUser.teamStats.GetRankIndex();
        }
        rankID = rankIndex[0];
        rankLevel = rankIndex[1];
        // The steps below use cardCurrent's sibling index as its position in listComponents.
        listRankObj.CreateObj(ConfigManager.CONFIG_Arena["rank"].Count);
        // First brings cardCurrent to slot 0 by swapping it with whichever card sits there, in
        // both the list and the hierarchy.
        if(cardCurrent.transform.GetSiblingIndex() != 0)
        {
            listRankObj.listComponents[cardCurrent.transform.GetSiblingIndex()] = listRankObj.listComponents[0];
            listRankObj.listComponents[cardCurrent.transform.GetSiblingIndex()].transform.SetSiblingIndex(cardCurrent.transform.GetSiblingIndex());
            listRankObj.listComponents[0] = cardCurrent.gameObject;
            cardCurrent.transform.SetAsFirstSibling();
        }
        // Then moves it from slot 0 to slot rankID; e.g. rankID 2 removes it at 0 and inserts it
        // at 2, so the cards that were at 1 and 2 shift to 0 and 1.
        if (cardCurrent.transform.GetSiblingIndex() != rankID)
        {
            listRankObj.listComponents.RemoveAt(cardCurrent.transform.GetSiblingIndex());
            listRankObj.listComponents.Insert(rankID, cardCurrent.gameObject);
            cardCurrent.transform.SetSiblingIndex(rankID);
        }
        for (int i = 0; i < ConfigManager.CONFIG_Arena["rank"].Count; i++)
        {
            CardRank card = listRankObj.listComponents[i].GetComponent<CardRank>();
            listIconRank[i].sprite = Resources.Load<Sprite>("Prefabs/GUI2/Rank/" + ConfigManager.CONFIG_Arena["rank"].GetKeyByIndex(i));
            // Ranks other than the player's show their base sprite and plain name.
            if (i != rankID)
            {
                card.imageRank.sprite = Resources.Load<Sprite>("Prefabs/GUI2/Rank/" + ConfigManager.CONFIG_Arena["rank"].GetKeyByIndex(i));                
                card.nameRank.text = ConfigManager.CONFIG_Arena["rank"].GetKeyByIndex(i);
                listIconRankActive[i].SetActive(false);
            }
            else
            {
                // The current rank uses a level-specific sprite (rank key followed by the level
                // number) and a Roman-numeral name, e.g. level 1 gives "<key> II".
                card.imageRank.sprite = Resources.Load<Sprite>("Prefabs/GUI2/Rank/" + ConfigManager.CONFIG_Arena["rank"].GetKeyByIndex(rankID) + rankLevel);
                card.nameRank.text = ConfigManager.CONFIG_Arena["rank"].GetKeyByIndex(rankID) + " " + (rankLevel + 1).ToRoman();
                // Bar x is -411, 0 or 411 for levels 0, 1 and 2.
                card.imageBarCore.rectTransform.localPosition = new Vector3(-411 + rankLevel * 411, 0, 0);
                card.amountRankDown.text = ConfigManager.CONFIG_Arena["rank"].GetKeyByIndex(rankID) + " I";
                card.amountRankStand.text = ConfigManager.CONFIG_Arena["rank"].GetKeyByIndex(rankID) + " II";
                card.amountRankUp.text = ConfigManager.CONFIG_Arena["rank"].GetKeyByIndex(rankID) + " III";
                listIconRankActive[i].SetActive(true);
            }
        }
        // Each enable starts another countdown coroutine.
        StartCoroutine(CountdownTime());
    }

    IEnumerator CountdownTime()
    {
        if (FirebaseMP.myArena != null)
        {
            // Remaining season time is measured against the server clock, not the device clock.
            TimeSpan ts = FirebaseMP.myArena.endTime - FirebaseMP.GetServerTime();
            // With one second or less left, the pop-up backs out through the top bar, but the text
            // is still written for this tick.
            if (ts.TotalSeconds <= 1)
            {
                TopBar.instance.BackForm();
            }
            textEndSeason.text = ts.Days + "<color=#a5a5a5>d</color> " + ts.Hours + "<color=#a5a5a5>h</color> " + ts.Minutes + "<color=#a5a5a5>m</color> " + ts.Seconds + "<color=#a5a5a5>s</color>";
        }
        // Reschedules itself every second, even when myArena is null and nothing is updated.
        yield return new WaitForSeconds(1);
        StartCoroutine(CountdownTime());
    }
}
