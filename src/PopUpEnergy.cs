/*
 * Energy refill popup. Each FixedUpdate it works out the diamond cost of a full refill, the
 * countdown to the next energy point and the state of the rewarded-video button. Yes trades
 * diamonds for energy, and only partly refills if the player has too few diamonds. With no
 * diamonds it offers the diamond shop instead. When a rewarded video finishes, its reward is only
 * queued and is paid out on the next regain of application focus.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class PopUpEnergy : PopUpBase {

	public ButtonVideoReward btnVideoReward;
	public Text txtDesc;
	int cost;
	public Text txtTimer;
	public Text txtDiamond;
	public TweenColor twnColor_gold;
	/// <summary>
	/// Set when a finished video's reward has been claimed. OnApplicationFocus clears it as it
	/// grants the energy, so each claim pays out once.
	/// </summary>
	private bool isQueuedVideoReward;

	void FixedUpdate()
	{
		UpdateCost ();
	}

	public void OnClickVideoReward()
	{
		// The video is shown only after the cooldown has passed; before that the click does
		// nothing.
		if (ConfigManager.GetVideoRewardAvailTime (VideoReward.Energy) < DateTime.Now) 
		{
			AdmobManager.Instance.ShowRewardBasedVideo (OnFinishVideoReward);
		}
	}

	public void OnFinishVideoReward(AdsCallback ac)
	{
		if (ac != null && ac.result == AdsResult.Finished) 
		{
			if (ConfigManager.ClaimVideoReward (VideoReward.Energy)) 
			{
				isQueuedVideoReward = true;
			}

		}
	}

	void OnApplicationFocus(bool focus)
	{
		if (focus && isQueuedVideoReward) 
		{
			isQueuedVideoReward = false;
			// Grants winCostEnergy and saves energy before the button state is refreshed.
			ConfigManager.AddEnergy (ConfigManager.winCostEnergy);
			ConfigManager.SaveEnergy ();
			GUIManager.instance.popUpMisc.ShowPopUp ("CONGRATULATIONS", "You have claimed <color=yellow>10 free energy</color>.", null, true);
			RefreshVideoReward ();
		}
	}

	public void RefreshVideoReward()
	{
		// The button is shown only while energy is below max, and SetActive is called only when
		// the state actually changes.
		if (ConfigManager.currentEnergy < ConfigManager.maxEnergy) 
		{
			if (!btnVideoReward.gameObject.activeSelf) 
			{
				btnVideoReward.gameObject.SetActive (true);
			}
		} 
		else 
		{
			if (btnVideoReward.gameObject.activeSelf) 
			{
				btnVideoReward.gameObject.SetActive (false);
			}
		}

		if (btnVideoReward.gameObject.activeSelf) 
		{
			if (ConfigManager.GetVideoRewardAvailTime (VideoReward.Energy) <= DateTime.Now) 
			{
				if (!btnVideoReward.isActivated) 
				{
					btnVideoReward.txtTime.text = "AVAILABLE";
					btnVideoReward.Activate (true);
				}
			} 
			else 
			{
				if (btnVideoReward.isActivated) 
				{
					btnVideoReward.Activate (false);
				}
				btnVideoReward.txtTime.text = "IN " + ConfigManager.GetVideoRewardCooldown (VideoReward.Energy);
			}	
		}
	}

	public override void Open ()
	{
		base.Open ();
		Debug.Log ("OPEN POP UP ENERGY");
		txtDesc.text = string.Format ("<color=yellow>{0}</color> energy is required to fight. Energy is fully restored for <color=yellow>free</color> daily. If you lose the game, <color=yellow>{1}</color> energy will be consumed.", ConfigManager.CONFIG_Game ["energy"]["winCostEnergy"].ToInt (), ConfigManager.CONFIG_Game["energy"]["loseCostEnergy"].ToInt());
		isQueuedVideoReward = false;
		AdmobManager.Instance.RequestRewardBasedVideo ();
		RefreshVideoReward ();
	}

	public void UpdateCost()
	{
		// Diamonds needed for a full refill, rounded up. For example, max 100, current 42.5 and 10
		// energy per diamond give (100-42.5)/10 = 5.75, which becomes 6.
		cost = Mathf.CeilToInt ((ConfigManager.maxEnergy - ConfigManager.currentEnergy) / ConfigManager.energyPerDiamond);
		txtDiamond.text = cost.ToString ();
		if (ConfigManager.currentEnergy < ConfigManager.maxEnergy) 
		{
			// Seconds until the fraction reaches the next whole point. For example, 42.25 energy
			// at 4 minutes per energy gives (43-42.25)*4*60 = 180, shown as 00:03:00. A
			// whole-number energy value gives 0, shown as 00:00:00.
			int _time = Mathf.CeilToInt ((Mathf.Ceil (ConfigManager.currentEnergy) - ConfigManager.currentEnergy) * ConfigManager.minsPerEnergy * 60);
			int minutes = _time / 60;
			_time -= minutes * 60;
			txtTimer.text = string.Format ("Next energy in: <color=yellow>00:{0}{1}:{2}{3}</color>", minutes < 10 ? "0" : string.Empty, minutes, _time < 10 ? "0" : string.Empty, _time);
			btnYes.interactable = true;
		} 
		else
		{
			txtTimer.text = "<color=yellow>Energy is full.</color>";
			btnYes.interactable = false;
		}
		RefreshVideoReward ();
	}

	public override void OnClickYes ()
	{
		// Cost is worked out again here so the charge matches the current energy.
		UpdateCost ();
		int diamond =  ConfigManager.DATA_GAMESAVE["diamond"].ToInt();
		if (diamond > 0) 
		{
			// The charge is capped at the balance. For example, a cost of 6 with 4 diamonds spends
			// 4 and adds 4 × energyPerDiamond energy, which leads to the partial-refill message.
			int _actualCost = cost > diamond ? diamond : cost;
			float _diamondCount = (float)_actualCost * ConfigManager.energyPerDiamond;
			ConfigManager.AddCurrency (CurrencyType.diamond, - _actualCost, false);
			ConfigManager.AddEnergy (_diamondCount);
			ConfigManager.SaveGame ();
			ConfigManager.SaveEnergy ();
			if (_actualCost < cost) 
			{
				GUIManager.instance.popUpMisc.ShowPopUp ("PARTIALLY REFILLED", "You don't have enough diamonds to fully refill, it is partially refilled.", null, false);
			} 
			else 
			{
				GUIManager.instance.popUpMisc.ShowPopUp ("FULLY REFILLED", "Congratulations! Your energy is now fully refilled.", null, true);
			}
		}
		else
		{
			AudioManager.instance.OnError ();
			twnColor_gold.PlayFromStart (false);
			GUIManager.instance.popUpMisc.ShowPopUp ("NOT ENOUGH DIAMOND", "Would you like to purchase more diamonds?", answerDiamond, true);
		}
	}

	void answerDiamond (bool answer)
	{
		if (answer) {
			Close ();
			GUIManager.instance.formDiamond.Open ();
		}
	}
}
