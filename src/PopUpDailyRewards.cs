/*
 * Shows the daily login calendar and grants at most one reward per server day. OpenPopUp reads the
 * current round of rewards from config, renders every slot and marks the slots already claimed. If
 * the stored day number differs from today's, it grants the slot at index dayAmount, shows it in a
 * congratulation popup and saves the game. It then moves the glow border onto the next slot.
 * Progress is kept in DATA_GAMESAVE["dailyReward"]: indexRound picks the row, dayAmount counts
 * claimed days, and day holds the last claim day.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using Random = UnityEngine.Random;
using LitJson;

public class PopUpDailyRewards : PopUpBase2 {
	public ListItemIcon[] listDailyRewards;
	public Color colorAmountOutline;
	public RectTransform rtGlowBorder;

	private static PopUpDailyRewards _instance;

	/// <summary>
	/// Every slot gets the same outline color, an outline offset of (3, -3) and a shifted claimed
	/// mark, so slots set up in the editor need no per-slot styling.
	/// </summary>
	protected override void Awake() {
		base.Awake();

		for (int i = 0; i < listDailyRewards.Length; i++){
			listDailyRewards[i].txtValue.GetComponent<Outline>().effectColor = colorAmountOutline;
			listDailyRewards[i].txtValue.GetComponent<Outline>().effectDistance = new Vector2(3, -3);
			listDailyRewards[i].imgClaimed.rectTransform.anchoredPosition = new Vector3(2, 0, 0);
		}
	}

	public static PopUpDailyRewards instance {
		get	{
			if (_instance == null){
				_instance = EvneLin.Utils.FindSceneObjectsOfTypeAll<PopUpDailyRewards>()[0];
			}

			return _instance;
		}
	}

	public void Open(){
		AnalyticManager.SetScreen (ScreenName.DailyRewards);
		base.Open();
		OpenPopUp ();
	}

	public override void Open(Callback_onClose onClose = null, params object[] onClose_params) {
		base.Open(onClose, onClose_params);
		OpenPopUp ();
	}

	public void OpenPopUp() {
		DateTime serverTime = FirebaseMP.GetServerTime();
		// Each entry of the round row is read as [type, icon or currency name, base amount].
		JsonData curList = ConfigManager.CONFIG_DailyReward["dailyReward"][ConfigManager.DATA_GAMESAVE["dailyReward"]["indexRound"].ToInt()];
		for (int i = 0; i < listDailyRewards.Length; i++){
			JsonData item = new JsonData();
			if (curList[i][0].ToString().In("money", "potion")){
				// Money and potion amounts are scaled by the VIP multiplier and floored. For
				// example, 75 × 1.25 = 93.75 shows 93. Other types keep their base amount.
				item ["value"] = Mathf.FloorToInt(curList[i][2].ToInt() * ConfigManager.myVIPBenefit.dailyGiftReward);
			}
			else {
				item ["value"] = curList[i][2].ToInt();
			}
			item ["icon"] = curList[i][1].ToString();

			// Slots before dayAmount have already been claimed.
			if (i < ConfigManager.DATA_GAMESAVE["dailyReward"]["dayAmount"].ToInt())
				listDailyRewards[i].imgClaimed.gameObject.SetActive(true);
			
			listDailyRewards [i].RenderItem (item);
		}

		int day = ConfigManager.DATA_GAMESAVE["dailyReward"]["dayAmount"].ToInt();
		// Dividing ticks by TicksPerDay gives a whole day count from DateTime's epoch, so any
		// server date other than the stored one allows a new claim.
		if (ConfigManager.DATA_GAMESAVE["dailyReward"]["day"].ToInt() != (int)(serverTime.Ticks / TimeSpan.TicksPerDay)){

			// The bound 28 is taken as the slot count. Once dayAmount reaches it, no reward is
			// granted, but the day is still recorded.
			if (day<28){
				listDailyRewards[day].imgClaimed.gameObject.SetActive(true);

				//give
				if (curList[day][0].ToString() == "money"){
					// The currency name in column 1 must match a CurrencyType member name, or
					// Enum.Parse throws.
					CurrencyType curType = (CurrencyType)Enum.Parse(typeof(CurrencyType), curList[day][1].ToString());
					int value = Mathf.FloorToInt(curList[day][2].ToInt() * ConfigManager.myVIPBenefit.dailyGiftReward);
					ConfigManager.AddCurrency(curType, value, true, ItemSource.DailyReward);
					// Writing the scaled amount back makes the congratulation popup show the
					// granted value.
					listDailyRewards[day].itemData["value"] = value;
					TopBar.instance.RefreshResource();
				}
				else if (curList[day][0].ToString() == "potion"){
					int value = Mathf.FloorToInt(curList[day][2].ToInt() * ConfigManager.myVIPBenefit.dailyGiftReward);
					ConfigManager.AddItemToInventory(curList[day][1].ToString(), value, null, true, ItemSource.DailyReward);
					listDailyRewards[day].itemData["value"] = value;
				}
				else if (curList[day][0].ToString() == "gacha"){
					// Gacha entries add the unscaled amount to the counter named in column 1.
					ConfigManager.DATA_GAMESAVE["gacha"][curList[day][1].ToString()] = ConfigManager.DATA_GAMESAVE["gacha"][curList[day][1].ToString()].ToInt() + curList[day][2].ToInt();
				}
					
				//popup congra
				JsonData showData = JsonMapper.ToObject("[]");
				showData.Add(listDailyRewards[day].itemData);
				PopUpCongratulation.instance.Show(showData);

				AnalyticManager.ReportEventParam("DailyGift", new string[]{"Day", day.ToString()});
			}

			// After the day is stored and dayAmount advanced, day points at the next slot. The
			// glow border below uses that index.
			ConfigManager.DATA_GAMESAVE["dailyReward"]["day"] = (int)(serverTime.Ticks / TimeSpan.TicksPerDay);
			day++;
			ConfigManager.DATA_GAMESAVE["dailyReward"]["dayAmount"] = day;
			FromMainMenu.instance.CheckAttention();
			ConfigManager.SaveGame();
		}

		if (day<28){
			rtGlowBorder.gameObject.SetActive(true);
			rtGlowBorder.transform.position = listDailyRewards[day].transform.position;
			EvneLin.Utils.PlayTweens(rtGlowBorder.GetComponentsInChildren<UITweener>(), true, true, true);
		}
		else {
			rtGlowBorder.gameObject.SetActive(false);
		}
	}
}
