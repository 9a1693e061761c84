/*
 * Shows the arena rank screen for the selected rank type. When enabled, it builds one card per
 * configured rank and moves the reusable current-rank card into the player's rank slot. It then
 * fills every card and icon and starts a once-per-second countdown to the season's end. The
 * current card and the pooled cards share listRankObj.listComponents, whose order must match the
 * sibling order in the hierarchy.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using EvneLin;
using UnityEngine;
using UnityEngine.UI;

public class FormArenaRank : FormBase2
{
	public int rankID = 0;
	public int rankLevel = 0;

	public Image[] listIconRank;
	public GameObject[] listIconRankActive;

	public Text textEndSeason;

	public CardRank cardCurrent;

	public FactoryObject listRankObj;

	private static FormArenaRank _instance = null;
	public static FormArenaRank instance
	{
		get
		{
			// Caches the first FormArenaRank returned by Utils.FindSceneObjectsOfTypeAll.
			if (_instance == null)
				_instance = Utils.FindSceneObjectsOfTypeAll<FormArenaRank>()[0];
			return _instance;
		}
	}

	public void OnEnable()
	{
		int[] indexRank;
		switch (FirebaseMP.selectedRankType)
		{
			case ArenaRankType.solo:
				indexRank = FirebaseMP.myUser.soloStats.GetRankIndex();
				break;
			default:
				indexRank = FirebaseMP.myUser.teamStats.GetRankIndex();
				break;
		}

		// The array from GetRankIndex holds the rank tier at index 0 and the level within that
		// tier at index 1.
		rankID = (int)indexRank.GetValue(0);
		rankLevel = (int)indexRank.GetValue(1);

		listRankObj.CreateObj(ConfigManager.CONFIG_Arena["rank"].Count);

		// Swaps cardCurrent with whatever sits in slot 0, in both the list and the hierarchy, so
		// the RemoveAt below works from a known position.
		if (cardCurrent.transform.GetSiblingIndex() != 0)
		{
			listRankObj.listComponents[cardCurrent.transform.GetSiblingIndex()] = listRankObj.listComponents[0];
			listRankObj.listComponents[cardCurrent.transform.GetSiblingIndex()].transform.SetSiblingIndex(cardCurrent.transform.GetSiblingIndex());
			listRankObj.listComponents[0] = cardCurrent.gameObject;
			cardCurrent.transform.SetAsFirstSibling();
		}

		// Moves the card from slot 0 to slot rankID; for example, rankID 2 removes it at 0 and
		// inserts it at 2, shifting the cards from slots 1 and 2 down by one.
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

			if (i != rankID)
			{
				card.imageRank.sprite = Resources.Load<Sprite>("Prefabs/GUI2/Rank/" + ConfigManager.CONFIG_Arena["rank"].GetKeyByIndex(i));
				card.nameRank.text = ConfigManager.CONFIG_Arena["rank"].GetKeyByIndex(i);
				listIconRankActive[i].SetActive(false);
			}
			else
			{
				// The current rank's sprite name has the level appended, and its label shows level
				// + 1, so level 0 reads as "Name 1".
				card.imageRank.sprite = Resources.Load<Sprite>("Prefabs/GUI2/Rank/" + ConfigManager.CONFIG_Arena["rank"].GetKeyByIndex(rankID) + rankLevel);
				card.nameRank.text = ConfigManager.CONFIG_Arena["rank"].GetKeyByIndex(rankID) + " " + (rankLevel + 1);
				// The bar's x position is -411 + 411 * level: level 0 gives -411, level 1 gives 0
				// and level 2 gives 411.
				card.imageBarCore.rectTransform.localPosition = new Vector3(-411 + rankLevel * 411, 0, 0);
				card.amountRankDown.text = ConfigManager.CONFIG_Arena["rank"].GetKeyByIndex(rankID) + " I";
				card.amountRankStand.text = ConfigManager.CONFIG_Arena["rank"].GetKeyByIndex(rankID) + " II";
				card.amountRankUp.text = ConfigManager.CONFIG_Arena["rank"].GetKeyByIndex(rankID) + " III";
				listIconRankActive[i].SetActive(true);
			}
		}

		StartCoroutine(CountdownTime());
	}

	IEnumerator CountdownTime()
	{
		TimeSpan ts = FirebaseMP.myArena.endTime - FirebaseMP.GetServerTime();

		// At one second or less it backs out through TopBar, but it still updates the text and
		// schedules the next tick.
		if (ts.TotalSeconds <= 1) TopBar.instance.BackForm();

		textEndSeason.text = ts.Days + "<color=#a5a5a5>d</color> " + ts.Hours + "<color=#a5a5a5>h</color> " +
																ts.Minutes + "<color=#a5a5a5>m</color> " + ts.Seconds + "<color=#a5a5a5>s</color>";
		yield return new WaitForSeconds(1);
		// Restarts itself after each wait instead of looping, and each run recomputes the time
		// left from server time.
		StartCoroutine(CountdownTime());
	}

	public void Open()
	{
		Open(null);
	}

	public void Close()
	{
		base.Close();
	}
}
