/*
 * Drives the chapter selection screen and its anomaly scan button. Each time it is enabled, it
 * builds one Chapter entry per saved galaxy and computes each chapter's progress as defeated
 * enemies over total enemies. It also caches each chapter's reward icons and texts and grants
 * completion rewards once per chapter, marking the chapter as claimed. A coroutine refreshes the
 * scan button, the cooldown texts and the scanned-location marker every second from save data and
 * ConfigManager values. Tapping a chapter either scrolls to it or, if it is already selected and
 * unlocked, plays the chapter tweens and switches to FormPlanet after 0.2 seconds.
 */
using System;
using LitJson;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using System.Linq;
using EvneLin;

public class FormChapter : FormBase2 
{
	public GameObject scanLock;
	public Vector3 timeTextPos_daily;
	public Vector3 timeTextPos_normal;
	public Text txtBtnScanTitle, txtScanTimes;
	public Image iconScan;
	public Sprite spriteScanOn, spriteScanOff;
	public Text txtBtnScan;
	public Text txtBtnRefreshScan;
	public PopUpScan popUpScan;
	public Animator animScan;
	public Button btnScan;
	public GameObject btnRefreshScan;
	public RectTransform rtScannedMarker;
	
	public void OnClickScan()
	{
		Scan();
	}
	
	public void OnClickScanLock()
	{
		PopUpWarning.instance.Show("LOCKED", "Land on planet \"PYRO II\" to unlock Anomaly Scan.", 0);
	}
	
	public void Scan()
	{
		// The popup's fade-out tween is rewound and stopped so that the next time the popup is
		// shown, it starts from its initial state.
		popUpScan.twnApha_scanFadeOut.ResetToBeginning();
		popUpScan.twnApha_scanFadeOut.enabled = false;
	
		// The OnFinish child is hidden and Idle is played before Scan, so a repeated scan starts
		// from a reset animator.
		animScan.transform.Find("OnFinish").gameObject.SetActive(false);
		animScan.Play("Idle");
		animScan.gameObject.SetActive(true);
		animScan.Play("Scan");
		
		int scanLocation = 0;
		int scanPlanet = 0;
		// Stored as text in the form chapter_planet, which RefreshScannedLoc splits on the
		// underscore; here both parts are 0.
		ConfigManager.DATA_GAMESAVE["TX_location"] = scanLocation + "_" + scanPlanet;
		UpdateScan();
	}
	
	public void OnFinishScan()
	{
		popUpScan.Open();
	}
	
	/// <summary>
	/// Calls UpdateScan, waits one second, then starts a new copy of itself, so the refresh repeats
	/// every second until the coroutines on this object stop.
	/// </summary>
	private System.Collections.IEnumerator _UpdateScan()
	{
		UpdateScan();
		yield return new WaitForSeconds(1f);
		StartCoroutine(_UpdateScan());
	}
	
	public void UpdateScan()
	{
		// While scanning is locked, the button is only disabled; the timer texts, the refresh
		// button and the marker are left as they were.
		scanLock.SetActive(!ConfigManager.isScanUnlocked);	
		if(scanLock.activeSelf)
		{
			btnScan.interactable = false;
			return;
		}
	
		int todayScan = ConfigManager.DATA_GAMESAVE["TX_scansToday"].ToInt();
		TimeSpan scanCD = ConfigManager.GetTXScanCooldown();
		
		// When the cooldown shows hours, the title is hidden and the timer text moves to
		// timeTextPos_daily; otherwise the title shows at the normal position.
		if(scanCD.Hours > 0)
		{
			txtBtnScanTitle.gameObject.SetActive(false);
			txtBtnScan.transform.localPosition = timeTextPos_daily;
		}	
		else
		{
			txtBtnScanTitle.gameObject.SetActive(true);
			txtBtnScan.transform.localPosition = timeTextPos_normal;
		}
		
		// For example, a cooldown of 1h 5m 9s shows 01:05:09, one of 4m 30s shows 04:30, and a
		// zero or negative cooldown shows READY.
		txtBtnScan.text = (scanCD.Ticks > 0 ? ((scanCD.Hours > 0 ? (scanCD.Hours.ToString("D2") + ":") : string.Empty) + scanCD.Minutes.ToString("D2") + ":" + scanCD.Seconds.ToString("D2")) : "READY");
		
		popUpScan.txtTimeRemaining.text = scanCD.ToStringHHMMSS(true);
		// The scan popup closes itself once the cooldown has run out.
		if(scanCD.Ticks <= 0 && popUpScan.isOpened)
		{
			popUpScan.Close();
		}
		
		// Scanning is blocked while cooling down or once today's count reaches scansPerDay; the
		// paid refresh button appears only while some of today's scans remain.
		if(scanCD.Ticks > 0 || todayScan >= ConfigManager.scansPerDay)
		{
			if(todayScan < ConfigManager.scansPerDay)
			{
				btnRefreshScan.gameObject.SetActive(true);
				txtBtnRefreshScan.text = scanDiamondCost.ToString();
			}
			else
			{
				btnRefreshScan.gameObject.SetActive(false);
			}
			btnScan.interactable = false;
			
			iconScan.sprite = spriteScanOff;
		}
		else
		{
			btnRefreshScan.gameObject.SetActive(false);
			btnScan.interactable = true;
			
			iconScan.sprite = spriteScanOn;
		}
		
		RefreshScannedLoc();
		// Shows scans left today, for example 2 done out of 5 gives 3/5.
		txtScanTimes.text = (ConfigManager.scansPerDay - todayScan) + "/" + ConfigManager.scansPerDay;
	}

	public int scanDiamondCost
	{
		get
		{
			// The cost grows linearly with today's scans: for example, base 10 with increment 5
			// after 2 scans gives 10 + 5 × 2 = 20 diamonds.
			return ConfigManager.scanCostBase + ConfigManager.scanCostIncr * ConfigManager.DATA_GAMESAVE["TX_scansToday"].ToInt();
		}
	}

	public void OnClickRefreshScan()
	{
		// Diamonds are taken and the top bar refreshed before RenewScan and UpdateScan, and the
		// analytics event reads the scan count after the renewal.
		if(ConfigManager.DATA_GAMESAVE["diamond"].ToInt() >= scanDiamondCost)
		{
			ConfigManager.AddCurrency(CurrencyType.diamond, -scanDiamondCost, true, ItemSource.ScanRefresh);
	    	GUIManager2.instance.topBar.RefreshResource();
    		ConfigManager.RenewScan();
    		UpdateScan();
    		
    		AnalyticManager.ReportEventParam("Scan_Refresh", new string[]{"ScansDoneToday", ConfigManager.DATA_GAMESAVE["TX_scansToday"].ToInt().ToString()});
		}
		else
		{
			PopUpYesNo.instance.Show("NOT ENOUGH DIAMOND", "Would you like to buy more diamond?", 0, AnswerBuyDiamond);
		}
	}
	
	private void AnswerBuyDiamond(bool ans)
	{
		if(ans)
		{
			PopUpStore.instance.Open();
			// The category index is set after Open has been called.
			PopUpStore.instance.selectedCategoryIndex = 11;
		}
	}
	
	public void RefreshScannedLoc()
	{
		string scannedLoc = ConfigManager.DATA_GAMESAVE["TX_location"].ToString();
		// The marker shows only when a location is saved and chapter entries exist; the first
		// underscore-separated part picks the chapter entry that the marker follows and jumps to.
		if(!string.IsNullOrEmpty(scannedLoc) && listChapter.listComponents.Count > 0)
		{			
			int chapterIndex = int.Parse(scannedLoc.Split('_')[0]);
			int planetIndex = int.Parse(scannedLoc.Split('_')[1]);
			
			rtScannedMarker.gameObject.SetActive(true);
			rtScannedMarker.GetComponent<AttachTransform>().target = listChapter.listComponents[chapterIndex].transform;
			rtScannedMarker.transform.position = listChapter.listComponents[chapterIndex].transform.position;
		}
		else
		{
			rtScannedMarker.gameObject.SetActive(false);
		}
	}
	
	public static int idChapterSelect;
	public Text textNameChapterSelect;
	public FactoryObject listChapter;
	public ChapterScrollControl chapterScrollControl;
	public Text textGoldDaily;
	public Text textDiamondDaily;
	public Text textChapterSelect;
	public CardCube[] listRewards;
	public Button buttonContinue;
	public GameObject chapterObj;
	
	/// <summary>
	/// Found on first access by searching scene objects, taking the first match, then cached.
	/// </summary>
	private static FormChapter _instance;
	public static FormChapter instance
	{
		get
		{
			if(_instance == null)
			{
				_instance = Utils.FindSceneObjectsOfTypeAll<FormChapter>()[0];
			}
			return _instance;
		}
	}
	
	public TweenAlpha[] listTweenAlpha;
	
	public void OnEnable()
	{		
		// Every enable resets the selection to the first chapter and rebuilds the entries from the
		// current save data.
		idChapterSelect = 0;
		
		textGoldDaily.text = Mathf.RoundToInt(ConfigManager.GetDailyGold()) + string.Empty;
		textDiamondDaily.text = Mathf.RoundToInt(ConfigManager.GetDailyDiamond()) + string.Empty;
		
		listChapter.CreateObj(ConfigManager.DATA_GAMESAVE["galaxy"].Count);
		for(int i = 0; i < listChapter.listComponents.Count; i ++)
		{
			listChapter.listComponents[i].GetComponent<Chapter>().id = i;
			listChapter.listComponents[i].GetComponent<Chapter>().textChapter.text = "Chapter " + (i+1) +":";
			
			float progressRate = 0;
			if(ConfigManager.DATA_GAMESAVE["galaxy"][i]["isUnlocked"].ToBool())
			{
				listChapter.listComponents[i].GetComponent<Chapter>().lockObj.SetActive(false);
				listChapter.listComponents[i].GetComponent<Chapter>().textProgression.gameObject.SetActive(true);
				int enemiesDefeated = 0;
				for(int j = 0; j < ConfigManager.DATA_GAMESAVE["galaxy"][i]["planets"].Count; j++)
				{
					if(ConfigManager.DATA_GAMESAVE["galaxy"][i]["planets"][j].ContainsKey("defeatedEnemies"))
						enemiesDefeated += ConfigManager.DATA_GAMESAVE["galaxy"][i]["planets"][j]["defeatedEnemies"].Count;
				}
				
				// For example, 30 defeated out of 120 total gives 0.25, a bar width of 114 + 2134
				// × 0.25 = 647.5, and the text 25%.
				progressRate = (float)enemiesDefeated / (float)ConfigManager.DATA_GAMESAVE["galaxy"][i]["totalEnemies"].ToInt();
				// Below 1%, the progress bar image is hidden rather than drawn at its base width
				// of 114.
				if(progressRate < 0.01f)
				{
					listChapter.listComponents[i].GetComponent<Chapter>().imageProgressionCore.gameObject.SetActive(false);
				}
				else
				{
					listChapter.listComponents[i].GetComponent<Chapter>().imageProgressionCore.gameObject.SetActive(true);
					listChapter.listComponents[i].GetComponent<Chapter>().imageProgressionCore.rectTransform.sizeDelta = new Vector2(114 + 2134 * progressRate, listChapter.listComponents[i].GetComponent<Chapter>().imageProgressionCore.rectTransform.sizeDelta.y);
				}
				
				listChapter.listComponents[i].GetComponent<Chapter>().textProgressionRate.text = Mathf.RoundToInt(progressRate * 100) + "%";			
				
				if(progressRate >= 1)
				{
					listChapter.listComponents[i].GetComponent<Chapter>().completedObj.SetActive(true);
				}
				else
				{
					listChapter.listComponents[i].GetComponent<Chapter>().completedObj.SetActive(false);
				}
			}
			else
			{
				listChapter.listComponents[i].GetComponent<Chapter>().lockObj.SetActive(true);
				listChapter.listComponents[i].GetComponent<Chapter>().completedObj.SetActive(false);
				listChapter.listComponents[i].GetComponent<Chapter>().textProgression.gameObject.SetActive(false);
			}

			listChapter.listComponents[i].GetComponent<Chapter>().imageChapter.sprite = Resources.Load<Sprite> ("Prefabs/GUI2/Chapter/Chapter_" + (i+1));
			// The reward arrays are sized from the chapter's complete config entries, with one
			// icon loaded by key name and one +value label per entry; ChangeSelectChapter reads
			// them later.
			listChapter.listComponents[i].GetComponent<Chapter>().spriteRewards = new Sprite[ConfigManager.CONFIG_GALAXY[i]["complete"].Count];
			listChapter.listComponents[i].GetComponent<Chapter>().textRewards = new string[ConfigManager.CONFIG_GALAXY[i]["complete"].Count];
			JsonData rewardsToShow = JsonMapper.ToObject("[]");
			for(int j = 0; j < ConfigManager.CONFIG_GALAXY[i]["complete"].Count; j++)
			{
				string currencyName = ConfigManager.CONFIG_GALAXY[i]["complete"].GetKeyByIndex(j);
				int value = ConfigManager.CONFIG_GALAXY[i]["complete"][j].ToInt();
				listChapter.listComponents[i].GetComponent<Chapter>().spriteRewards[j] = Resources.Load<Sprite>("Prefabs/GUI2/ItemIcons/" + currencyName);
				listChapter.listComponents[i].GetComponent<Chapter>().textRewards[j] = "+" + value;
				
				if(progressRate >= 1)
				{
					// A completed chapter pays out only while isClaimed is missing or false. Keys
					// containing heroFrag go to the inventory, keys containing gacha are added to
					// the saved gacha counts, and any other key is parsed as a CurrencyType name.
					if(!ConfigManager.DATA_GAMESAVE["galaxy"][i].ContainsKey("isClaimed") || !ConfigManager.DATA_GAMESAVE["galaxy"][i]["isClaimed"].ToBool())
					{
						if(currencyName.Contains("heroFrag"))
						{
							ConfigManager.AddItemToInventory(currencyName, value, null, true, ItemSource.GalaxyAP);
						}
						else if(currencyName.Contains("gacha"))
						{
							ConfigManager.DATA_GAMESAVE["gacha"][currencyName] = ConfigManager.DATA_GAMESAVE["gacha"][currencyName].ToInt() + value;
						}
						else
						{
							ConfigManager.AddCurrency((CurrencyType)Enum.Parse(typeof(CurrencyType), currencyName), value, true, ItemSource.Cube);
						}
						
						JsonData reward = new JsonData();
						reward["icon"] = currencyName;
						reward["value"] = value;
						rewardsToShow.Add(reward);
					}
				}
			}
			
			// isClaimed is set only once something was granted, which keeps the grant from
			// repeating on later enables.
			if(rewardsToShow.Count > 0)
			{
				PopUpCongratulation.instance.Show(rewardsToShow, false);
				ConfigManager.DATA_GAMESAVE["galaxy"][i]["isClaimed"] = true;
				TopBar.instance.RefreshResource();
			}
		}
		
		chapterScrollControl.GetComponent<ScrollSnapRect>().enabled = true;
		chapterScrollControl.enabled = true;
		
		for(int i = 0; i < listTweenAlpha.Length; i ++)
		{
			listTweenAlpha[i].PlayFromStart();
		}
		
		// Starts the once-per-second scan refresh loop.
		StartCoroutine(_UpdateScan());
	}
	
	public void ResetTweenScale()
	{
		chapterObj.GetComponent<TweenScale>().ResetToBeginning();
	}
	
	public IEnumerator ChangeFormPlanet()
	{
		yield return new WaitForSeconds(0.2f);
		ChangeForm(FormPlanet.instance, 0);
	}
	
	public void ClickToChapter(int idSelect)
	{
		// A tap on a different chapter scrolls to it, passing 3f to ChangeChapter; a tap on the
		// selected chapter opens it only if it is unlocked.
		if(idSelect != idChapterSelect)		
		{
			chapterScrollControl.ChangeChapter(idSelect, 3f);
		}
		else
		{
			if(ConfigManager.DATA_GAMESAVE["galaxy"][idChapterSelect]["isUnlocked"].ToBool())
			{
				OpenChapter();
			}
		}
	}
	
	public void ChangeSelectChapter()
	{
		for(int i = 0; i < listRewards.Length; i ++)
		{
			// Reward slots beyond the selected chapter's reward count are hidden.
			if(i < listChapter.listComponents[idChapterSelect].GetComponent<Chapter>().spriteRewards.Length)
			{
				listRewards[i].gameObject.SetActive(true);
				listRewards[i].imageCube.sprite = listChapter.listComponents[idChapterSelect].GetComponent<Chapter>().spriteRewards[i];
				listRewards[i].amount.text = listChapter.listComponents[idChapterSelect].GetComponent<Chapter>().textRewards[i];
			}
			else
			{
				listRewards[i].gameObject.SetActive(false);
			}
		}
		
		textNameChapterSelect.text = "CHAPTER " + (idChapterSelect + 1) + ": " + ConfigManager.DATA_GAMESAVE["galaxy"].GetKeyByIndex(idChapterSelect);
		textChapterSelect.text = "Chapter " + (idChapterSelect + 1);
		// Continue is enabled only for unlocked chapters.
		buttonContinue.interactable = ConfigManager.DATA_GAMESAVE["galaxy"][idChapterSelect]["isUnlocked"].ToBool();
	}
	
	public void SetAlphaChapter()
	{
		for(int i = 0; i < listChapter.listComponents.Count; i ++)
		{
			// Alpha falls with horizontal distance from x = 0: at x = 480 it is (1920 - 480) /
			// 1920 = 0.75, and from 960 outward it stays at 0.5, the same value the formula gives
			// at 960.
			float distanceBox = Mathf.Abs(listChapter.listComponents[i].transform.position.x);
			if(distanceBox >= 960)
			{
				listChapter.listComponents[i].GetComponent<Chapter>().openObj.alpha = 0.5f;		
			}
			else
			{
				listChapter.listComponents[i].GetComponent<Chapter>().openObj.alpha = (1920 - Mathf.Abs(listChapter.listComponents[i].transform.position.x)) / 1920;		
			}
		}
	}
	
	public void OpenChapter()
	{		
		// The chapter tweens restart at once, and the form change to FormPlanet follows after the
		// coroutine's 0.2 second wait.
		chapterObj.GetComponent<TweenAlpha>().PlayFromStart();
		chapterObj.GetComponent<TweenScale>().PlayFromStart();
		StartCoroutine(ChangeFormPlanet());
	}
}
