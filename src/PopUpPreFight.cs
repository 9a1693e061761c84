/*
 * Runs the pre-fight screen, which compares the chosen team hero with the enemy selected in the
 * galaxy form and lets the player spend consumables or watch a rewarded video before battle.
 * Refresh copies the save data (team heroes, health, stamina and consumable stock) into the hero
 * buttons, then calls OnChooseHero. OnChooseHero fills the comparison panel and turns the start
 * button on or off. OnClickConsumable applies an item to the hero at selectedHeroIndex through
 * Revive, Heal, RestoreStamina or a booster slot, then saves and calls Refresh again. A finished
 * video only sets a flag, and the free item is granted in OnApplicationFocus, so a hero must
 * already be selected when focus returns.
 */
using UnityEngine;
using UnityEngine.UI;
using LitJson;
using EvneLin;

public class PopUpPreFight : PopUpBase
{
	public Color[] staColors;
	/// <summary>
	/// These three arrays run in parallel and are indexed by GetStaIndex: staminaPercents holds
	/// inclusive upper bounds, staminaEffects holds the damage modifier shown in txtStaEffect, and
	/// staColors must have at least four entries.
	/// </summary>
	public static string[] staminaStats = {"BURNOUT","TIRED","NORMAL","RESTED"};
	public static float[] staminaPercents = { .2f,.5f,.9f,1 };
	public static float[] staminaEffects = { -.8f,-.3f,0,.2f };
	public Text txtStaEffect;
	public UITweener[] twnProgSTA1;
	public UITweener[] twnProgSTA2;
	public ProgressBar progSTA1,progSTA2;
	public Text txtSTA1,txtSTA2;
	public bool isDoubleReward;

	public ButtonVideoReward btnVideoRewardRevive;
	public ButtonVideoReward btnVideoReward;
	/// <summary>
	/// Set when a video finishes and ConfigManager.ClaimVideoReward succeeds. It is consumed once
	/// on the next focus gain and cleared by Open.
	/// </summary>
	private bool isQueuedVideoReward = false;
	/// <summary>
	/// Chosen in OnChooseHero from the selected button's top label, so REVIVE maps to Revive and
	/// anything else maps to Heal.
	/// </summary>
	VideoReward videoRewardType = VideoReward.Heal;

	public void OnClickVideoRewardRevive()
	{
		// Refuses a second revive for a hero whose teamRevived entry is already set, before any ad
		// is shown.
		if(videoRewardType == VideoReward.Revive && ConfigManager.DATA_GAMESAVE["teamRevived"][selectedHeroIndex].ToInt() > 0)
		{
			GUIManager.instance.popUpMisc.ShowPopUp("UNAVAILABLE","Each hero can be revived only <color=yellow>once</color> per mission.");
			return;
		}

		// Does nothing while the cooldown end time still lies in the future.
		if(ConfigManager.GetVideoRewardAvailTime(videoRewardType) >= System.DateTime.Now) return;

		AdmobManager.Instance.ShowRewardBasedVideo(OnFinishVideoRewardRevive);
	}
	
	public void OnFinishVideoRewardRevive(AdsCallback ac)
	{
		// Only an ad watched to the end counts; a null callback, a skip or a failure grants
		// nothing.
		if(ac==null || ac.result!=AdsResult.Finished)
			return;

		if(ConfigManager.ClaimVideoReward(videoRewardType))
		{
			// The reward is applied in OnApplicationFocus, not here.
			isQueuedVideoReward = true;
		}
	}
	
	void OnApplicationFocus(bool focus)
	{
		if(focus)
		{
			if(isQueuedVideoReward)
			{
				isQueuedVideoReward = false;
				ConfigManager.ResetVideoRewardCooldown(videoRewardType);
				GUIManager.instance.popUpMisc.ShowPopUp("FREE "+btnVideoRewardRevive.txtTitle.text, "You have been rewarded a free "+btnVideoRewardRevive.txtTitle.text.ToLower()+"!",null,true,1f);

				// The item is free, so no stock is needed, but OnClickConsumable still checks the
				// hero's health. A video heal runs at half strength (effectMult 0.5).
				if(videoRewardType == VideoReward.Revive)
					OnClickConsumable("revive_1",true);
				else
					OnClickConsumable("heal_1",true,0.5f);
			}
		}
	}

	/// <summary>
	/// Called from FixedUpdate, Open and Refresh. Activate is called only when the state changes,
	/// while the countdown text is rewritten on every call during cooldown.
	/// </summary>
	public void RefreshVideoRewardRevive()
	{
		if(!btnVideoRewardRevive.gameObject.activeSelf)
			return;

		if(ConfigManager.GetVideoRewardAvailTime(videoRewardType) <= System.DateTime.Now)
		{
			if(!btnVideoRewardRevive.isActivated)
			{
				btnVideoRewardRevive.txtTime.text = "AVAILABLE";
				btnVideoRewardRevive.Activate(true);
			}			
		}
		else
		{
			if(btnVideoRewardRevive.isActivated)
			{
				btnVideoRewardRevive.Activate(false);			
			}
			btnVideoRewardRevive.txtTime.text = "IN "+ConfigManager.GetVideoRewardCooldown(videoRewardType);
		}
	}

	public Color cEqual = new Color(0,0,0,.5f);
	public int selectedHeroIndex = -1;
	
	public UITweener[] twnProgHP1;
	public ProgressBar progHP1,progHP2;
	public Text txtHP1,txtHP2;
	
	public Text txtAwaken_P1,txtAwaken_P2;
	public Outline olnAwaken1,olnAwaken2;
	
	public Image imgExpBooster;
	public Image imgDmgBooster;
	public Image imgTfBooster;
	public Sprite spriteHeal,spriteRevive;
	
	public Text txtName_P1,txtName_P2;
	public Outline oln1,oln2;
	public Color colorBtnDead,colorBtnAlive,colorBtnWounded;
	
	public TweenPosition twnPos_P1_text;
	public TweenPosition twnPos_P1;
	public TweenAlpha twnAlpha_P1;
	
	public TweenPosition twnPos_P2_text;
	public TweenPosition twnPos_P2;
	public TweenAlpha twnAlpha_P2;
	
	public TweenScale twnScale_form;
	
	public Color cUp,cDown;
	public Outline ol1,ol2;
	public Outline ols1,ols2;
	
	public int enemyPowerRating;
	public string enemyId;
	public int enemyType;
	public Text txtBonus1,txtBonus2;
	
	public Image imgH1,imgH2;
	public Text txtPR1,txtPR2;

	public PreFightHeroButton[] heroButtons;
	
	// Use this for initialization

	protected override void Awake()
	{
		base.Awake();
		// Caches the tweens under the health and stamina texts, which Heal and RestoreStamina
		// replay.
		twnProgHP1 = txtHP1.GetComponentsInChildren<UITweener>();
		twnProgSTA1 = txtSTA1.GetComponentsInChildren<UITweener>();
	}

	void FixedUpdate()
	{
		RefreshVideoRewardRevive();
	}
	
	public void OnChooseHero(int index, bool isInstant = false)
	{
		string id = heroButtons[index].heroId;
		// Placeholder slots cannot be selected, and the current selection stays as it is.
		if(id.In("Locked","Empty")) return;

		// Dims the previously selected button and hides its top button before switching.
		if(selectedHeroIndex >=0)
		{
			heroButtons[selectedHeroIndex].GetComponent<Image>().SetAlpha(.5f);
			heroButtons[selectedHeroIndex].ShowBtnTop(false);
		}
		
		selectedHeroIndex = index;
		
		if(selectedHeroIndex>=0)
		{
			heroButtons[selectedHeroIndex].GetComponent<Image>().SetAlpha(1);
		}	
		imgH1.sprite = Resources.Load<Sprite>("Prefabs/GUI/Avatar/Full/"+id);
		
		if(!isInstant)
		{
			twnAlpha_P1.PlayFromStart();
			twnPos_P1.PlayFromStart();
			twnPos_P1_text.PlayFromStart();
		}
		imgH1.SetNativeSize();
		
		
		float effect = 0.1f;
		// compareClasses yields -1 (weak), 0 or 1 (strong), as the switch in Refresh uses it, with
		// hero and enemy types turned into HeroClass bit flags. For a strong hero, effect = 0.1 ×
		// -1 = -0.1, so the hero shows +10% and the enemy -10%.
		effect*=-ConfigManager.compareClasses((HeroClass)(1 << heroButtons[index].heroType),(HeroClass)(1 << enemyType));
		if(effect !=0)
		{
			txtBonus1.gameObject.SetActive(true);
			txtBonus2.gameObject.SetActive(true);
			txtBonus1.text = (effect<0?"+":"-")+Mathf.RoundToInt(Mathf.Abs(effect)*100)+"%";
			txtBonus2.text = (effect>0?"+":"-")+Mathf.RoundToInt(Mathf.Abs(effect)*100)+"%";
			
			ol1.effectColor = effect<0 ? cUp : cDown;
			ol2.effectColor = effect>0 ? cUp : cDown;
			ols1.effectColor = ol1.effectColor;
			ols2.effectColor = ol2.effectColor;
			
			oln1.effectColor = ol1.effectColor;
			oln2.effectColor = ol2.effectColor;
			olnAwaken1.effectColor = ol1.effectColor;
			olnAwaken2.effectColor = ol2.effectColor;
		}
		else
		{
			txtBonus1.gameObject.SetActive(false);
			txtBonus2.gameObject.SetActive(false);
			ol1.effectColor = cEqual;
			ol2.effectColor = cEqual;			
			oln1.effectColor = ol1.effectColor;
			oln2.effectColor = ol2.effectColor;
			olnAwaken1.effectColor = ol1.effectColor;
			olnAwaken2.effectColor = ol2.effectColor;
		}

		// Power ratings are scaled in opposite directions; for example, a hero rating of 1000 with
		// effect -0.1 shows 1100, and an enemy rating of 800 shows 720.
		txtPR1.text = Mathf.RoundToInt(heroButtons[index].powerRating*(1-effect)).ToString();	
		txtPR2.text = Mathf.RoundToInt(enemyPowerRating*(1+effect)).ToString();
		
		txtName_P1.text = ConfigManager.CONFIG_CHARACTERS[heroButtons[index].heroId]["name"].ToString().ToUpper();
		txtName_P2.text = ConfigManager.CONFIG_CHARACTERS[enemyId]["name"].ToString().ToUpper();

		txtAwaken_P1.gameObject.SetActive(ConfigManager.DATA_GAMESAVE["bosses"][heroButtons[index].heroId]["isTransUnlocked"].ToBool());
		txtAwaken_P2.gameObject.SetActive(GUIManager.instance.formGalaxy.enemies[GUIManager.instance.formGalaxy.selectedEnemyIndex].isAwaken);
		
		progHP1.progress = heroButtons[index].prog.progress;
		progHP2.progress = ConfigManager.DATA_GAMESAVE["currentEnemyHealth"].ToFloat();
		txtHP1.text = "HEALTH "+Mathf.RoundToInt(progHP1.progress*100)+"%";
		txtHP2.text = "HEALTH "+Mathf.RoundToInt(progHP2.progress*100)+"%";

		progSTA1.progress = heroButtons[index].progSta.progress;

		// The top button shows only for a wounded or dead hero for whom Refresh found an item in
		// stock.
		heroButtons[index].ShowBtnTop(heroButtons[index].prog.progress<1 && !string.IsNullOrEmpty(heroButtons[index].consumableId));

		// The video button is offered whenever the hero is below full health, even with no item in
		// stock.
		if(heroButtons[index].prog.progress<1)
		{
			btnVideoRewardRevive.gameObject.SetActive(true);
			btnVideoRewardRevive.txtTitle.text = heroButtons[index].txtTop.text;
			videoRewardType = heroButtons[index].txtTop.text=="REVIVE" ? VideoReward.Revive : VideoReward.Heal;
		}
		else
		{
			btnVideoRewardRevive.gameObject.SetActive(false);
		}

		bool isStart = true;		

		// A dead hero darkens the portrait and blocks the start button.
		if(progHP1.progress<=0)
		{
			isStart = false;
			imgH1.color = Color.black;
			imgH1.SetAlpha(.75f);
		}
		else
		{
			imgH1.color = Color.white;
			imgH1.SetAlpha(1);
		}
		
		// For example, stamina 1.0 gives RESTED +20% DMG, 0.35 gives TIRED -30% DMG, and 0.7 gives
		// NORMAL +0% DMG.
		int staIndex = GetStaIndex(progSTA1.progress);
		int staPercent = Mathf.RoundToInt(staminaEffects[staIndex]*100);
		txtStaEffect.text = staminaStats[staIndex]+" "+(staPercent>=0?"+":string.Empty)+staPercent+"% DMG";
		txtStaEffect.color = staColors[staIndex];
		
		if(isStart)
			GUIManager.instance.EnableStartButton();
		else
			GUIManager.instance.DisableStartButton();
	}
	
	/// <summary>
	/// Refreshes with tweens, clears any reward queued from an earlier session, and asks the ad
	/// manager to load a video in advance.
	/// </summary>
	public override void Open ()
	{
		base.Open ();
		
		twnScale_form.PlayFromStart();
		
		Refresh();
		
		GUIManager.instance.imgBtnStartText.sprite = GUIManager.instance.spriteBtnFight;
		
		isQueuedVideoReward = false;
		AdmobManager.Instance.RequestRewardBasedVideo();
		RefreshVideoRewardRevive();
	}

    private int diamondCost = 0;
    private string itemId;

	public ListBase listItems;
	public TweenAlpha twnAlpha_itemList;
	public TweenPosition twnPos_itemList;
	
	public void OnClickTop(int index)
	{
		ConsumeItem(index);
	}

	public void ConsumeItem(int index)
	{
		// Remembers the slot's consumable, which Refresh set (or left null), and makes the button
		// glow only if the item had an effect.
		itemId = heroButtons[index].consumableId;
		if(OnClickConsumable(itemId))
		{
			heroButtons[index].ShowGlow();
		}

	}
	
	/// <summary>
	/// Confirmation callback that forwards a yes answer to OnBuyItem.
	/// </summary>
	void OnAnswerBuyItem(bool answer)
	{
		if(answer)
		{
			OnBuyItem();
		}
	}
	
	public void OnBuyItem()
	{
	}

    /// <summary>
    /// Plays the item-list tweens that Refresh played forward back in reverse.
    /// </summary>
    public override void Close()
    {
		base.Close();
		twnAlpha_itemList.PlayReverse();
		twnPos_itemList.PlayReverse();
    }

	/// <summary>
	/// Confirmation callback that opens the diamond form on a yes answer.
	/// </summary>
	private void answerDiamond(bool answer)
	{
		if(answer)
		{
			GUIManager.instance.formDiamond.Open();
		}
	}
	
	/// <summary>
	/// Returns the first band whose bound is at least the given percent, so 0.2 gives 0, 0.6 gives
	/// 2 and 1.0 gives 3. Values above 1 fall through to Length-2, which is 2 (NORMAL).
	/// </summary>
	public static int GetStaIndex(float percent)
	{
		for(int i=0; i<staminaPercents.Length;i++)
		{
			if(percent<=staminaPercents[i])
			{
				return i;
			}
		}
		return staminaPercents.Length-2;
	}
	
	/// <summary>
	/// isInstant skips the entrance tweens. It is passed as true when Refresh is called again after
	/// an item is used.
	/// </summary>
	public void Refresh(bool isInstant = false)
	{
		enemyId = GUIManager.instance.formGalaxy.enemies[GUIManager.instance.formGalaxy.selectedEnemyIndex].heroId;
		enemyPowerRating = GUIManager.instance.formGalaxy.enemies[GUIManager.instance.formGalaxy.selectedEnemyIndex].powerRating;

		// On planet 0 a system boss buff scales the enemy: a positive status multiplies by the
		// rate and a negative one divides by it (1000 at rate 1.5 becomes 1500 or 667).
		if(GUIManager.instance.formGalaxy.selectedPlanetIndex == 0 && GUIManager.instance.formGalaxy.systemBossBuffStatus!=0)
		{
			enemyPowerRating = Mathf.RoundToInt(enemyPowerRating*(GUIManager.instance.formGalaxy.systemBossBuffStatus>0 ? ConfigManager.systemBossStrengthenRate : 1.0f/ConfigManager.systemBossStrengthenRate));
		}

		enemyType = ConfigManager.CONFIG_CHARACTERS [enemyId]["type"].ToInt ();
		
		for(int i=0; i<heroButtons.Length;i++)
		{				
			// The save array is read by button index, so it needs at least as many entries as
			// there are heroButtons.
			JsonData teamHeroes = ConfigManager.DATA_GAMESAVE["teamHeroes"];
		
			heroButtons[i].heroId = teamHeroes[i].ToString();
			heroButtons[i].index = i;
			// Cleared on every refresh, so a slot with no item in stock keeps no stale id.
			heroButtons[i].consumableId = null;
			// Real heroes show the first word of their name; placeholders show their id in upper
			// case.
			heroButtons[i].txtName.text = !heroButtons[i].heroId.In("Locked","Empty")?
				ConfigManager.CONFIG_CHARACTERS[heroButtons[i].heroId]["name"].ToString().Split(' ')[0].ToUpper():
				heroButtons[i].heroId.ToUpper();
			
			if(!heroButtons[i].heroId.In("Locked","Empty")) // if it's not locked or empty slot
			{
				
				heroButtons[i].heroType = ConfigManager.CONFIG_CHARACTERS[heroButtons[i].heroId]["type"].ToInt();
				heroButtons[i].powerRating = ConfigManager.GetPowerRating(heroButtons[i].heroId);
				
				int mult = ConfigManager.compareClasses((HeroClass)(1 << heroButtons[i].heroType),(HeroClass)(1 << enemyType));
				switch(mult)
				{
					case -1: //weak against
						heroButtons[i].imgArrow.gameObject.SetActive(true);
						heroButtons[i].imgArrow.transform.localScale = new Vector3(1,1,1);
						heroButtons[i].imgArrow.color = Color.red;
						break;
					case 1: //strong against
						heroButtons[i].imgArrow.gameObject.SetActive(true);
						heroButtons[i].imgArrow.transform.localScale = new Vector3(1,-1,1);
						heroButtons[i].imgArrow.color = Color.green;
						break;
					case 0: //normal
						heroButtons[i].imgArrow.gameObject.SetActive(false);
						break;
				}
				
				// Settings the health meter

				heroButtons[i].cg.alpha = 1;
				heroButtons[i].prog.gameObject.SetActive(true);

				heroButtons[i].prog.progress = ConfigManager.DATA_GAMESAVE["teamHealth"][i].ToFloat();
				// Saved stamina is stored in absolute units and converted to 0–1 here.
				heroButtons[i].progSta.progress = ConfigManager.DATA_GAMESAVE["teamStamina"][i].ToFloat()/ConfigManager.teamStaminaMax;
				
				int staIndex = GetStaIndex(heroButtons[i].progSta.progress);
				heroButtons[i].progSta.fill.color = staColors[staIndex];

				if(heroButtons[i].prog.progress <= 0)
				{
					heroButtons[i].GetComponent<Image>().color =colorBtnDead;
					heroButtons[i].txtTop.text = "REVIVE";
					
					// Picks the first revive item, in save order, that has a positive count. The
					// name read before the loop is assigned to the slot only when some count is
					// positive.
					string consName = ExtensionMethods.GetKeyByIndex(ConfigManager.DATA_GAMESAVE["consumable"]["revive"],0);
					for(int j=0; j<ConfigManager.DATA_GAMESAVE["consumable"]["revive"].Count;j++)
					{
						int val = ConfigManager.DATA_GAMESAVE["consumable"]["revive"][j].ToInt();
						if(val>0)
						{
							consName = ExtensionMethods.GetKeyByIndex(ConfigManager.DATA_GAMESAVE["consumable"]["revive"],j);
							heroButtons[i].txtTopQuantity.text = val.ToString();
							heroButtons[i].icon.sprite = Resources.Load<Sprite>("Prefabs/GUI/Equip/Consumable/"+consName);
							heroButtons[i].icon.gameObject.SetActive(true);
							heroButtons[i].consumableId = consName;
							
							break;
						}
					}
					
				}
				else if(heroButtons[i].prog.progress < 1) 
				{
					
					heroButtons[i].txtTop.text = "HEAL";
					heroButtons[i].GetComponent<Image>().color = colorBtnWounded;

					// Uses the same first-in-stock search as the revive branch, over the heal
					// items.
					string consName = ExtensionMethods.GetKeyByIndex(ConfigManager.DATA_GAMESAVE["consumable"]["heal"],0);
					for(int j=0; j<ConfigManager.DATA_GAMESAVE["consumable"]["heal"].Count;j++)
					{
						int val = ConfigManager.DATA_GAMESAVE["consumable"]["heal"][j].ToInt();
						if(val>0)
						{
							consName = ExtensionMethods.GetKeyByIndex(ConfigManager.DATA_GAMESAVE["consumable"]["heal"],j);
							heroButtons[i].txtTopQuantity.text = val.ToString();
							heroButtons[i].icon.sprite = Resources.Load<Sprite>("Prefabs/GUI/Equip/Consumable/"+consName);
							heroButtons[i].icon.gameObject.SetActive(true);
							heroButtons[i].consumableId = consName;
							
							break;
						}
					}
					
				}
				else
				{
					heroButtons[i].GetComponent<Image>().color = colorBtnAlive;
				}
			}
			else
			{
				// Locked or empty slots are half transparent, with no arrow and no health bar.
				heroButtons[i].imgArrow.gameObject.SetActive(false);
				heroButtons[i].cg.alpha = .5f;
				heroButtons[i].prog.gameObject.SetActive(false);
			}
		}
		
		RefreshVideoRewardRevive();

		imgH2.sprite = Resources.Load<Sprite>("Prefabs/GUI/Avatar/Full/"+enemyId);
		imgH2.SetNativeSize();
		
		if(!isInstant)
		{
			twnAlpha_P2.PlayFromStart();
			twnPos_P2.PlayFromStart();
			twnPos_P2_text.PlayFromStart();
		}

		// On a first open, slot 0 is chosen. If that slot is a placeholder, OnChooseHero returns
		// early and selectedHeroIndex stays -1.
		if(selectedHeroIndex <0)
		{
			OnChooseHero(0);
		}
		else
		{
			OnChooseHero(selectedHeroIndex,isInstant);
		}

		// Refreshing the item list
		JsonData jdList = JsonMapper.ToObject("[]");
		// Builds the list from the first five categories of the consumable save object, by
		// position, pairing each key with its item counts.
		for(int i=0; i<5; i++)
		{
			JsonData jd1 = new JsonData();
			
			jd1["id"] = ExtensionMethods.GetKeyByIndex(ConfigManager.DATA_GAMESAVE["consumable"],i);
			jd1["items"] = ConfigManager.DATA_GAMESAVE["consumable"][i];
			jdList.Add(jd1);
		}
		
		listItems.RenderList(jdList,false);
		for(int i=0; i<listItems.items.Count;i++)
		{
			listItems.items[i].GetComponent<ListItemConsumable>().index = i;
		}
		
		twnAlpha_itemList.PlayForward();
		twnPos_itemList.PlayForward();


		// A booster icon shows only while its save slot holds a non-empty item id.
		string tfConsumableId = ConfigManager.DATA_GAMESAVE["tfBooster"].ToString();
		if(!string.IsNullOrEmpty(tfConsumableId) )
		{
			imgTfBooster.gameObject.SetActive(true);
			imgTfBooster.sprite = Resources.Load<Sprite>("Prefabs/GUI/Equip/Consumable/"+tfConsumableId);
		}
		else if(imgTfBooster.gameObject.activeSelf)
		{
			imgTfBooster.gameObject.SetActive(false);
		}
			
		string dmgConsumableId = ConfigManager.DATA_GAMESAVE["dmgBooster"].ToString();
		if(!string.IsNullOrEmpty(dmgConsumableId) )
		{
			imgDmgBooster.gameObject.SetActive(true);
			imgDmgBooster.sprite = Resources.Load<Sprite>("Prefabs/GUI/Equip/Consumable/"+dmgConsumableId);
		}
		else if(imgDmgBooster.gameObject.activeSelf)
		{
			imgDmgBooster.gameObject.SetActive(false);
		}

		string expConsumableId = ConfigManager.DATA_GAMESAVE["expBooster"].ToString();
		if(!string.IsNullOrEmpty(expConsumableId) )
		{
			imgExpBooster.gameObject.SetActive(true);
			imgExpBooster.sprite = Resources.Load<Sprite>("Prefabs/GUI/Equip/Consumable/"+expConsumableId);
		}
		else if(imgExpBooster.gameObject.activeSelf)
		{
			imgExpBooster.gameObject.SetActive(false);
		}

	}

	// process all consumable consumption here
	
	public bool Revive()
	{
		// Revives at most once per hero per mission. Health is set to 0.001 so the hero counts as
		// alive, and OnClickConsumable uses that exact value to tell that a hero has just been
		// revived.
		if(ConfigManager.DATA_GAMESAVE["teamRevived"][selectedHeroIndex].ToInt() > 0)
		{
			GUIManager.instance.popUpMisc.ShowPopUp("UNAVAILABLE","Each hero can be revived only <color=yellow>once</color> per mission.");
			return false;
		}

		ConfigManager.DATA_GAMESAVE["teamRevived"][selectedHeroIndex] = 1;
		ConfigManager.DATA_GAMESAVE["teamHealth"][selectedHeroIndex] = 0.001f;
		return true;

	}
	
	public bool Heal(float percent)
	{
		// Adds a 0–1 fraction and clamps it, so 0.4 + 0.5 gives 0.9 and 0.8 + 0.5 gives 1.
		ConfigManager.DATA_GAMESAVE["teamHealth"][selectedHeroIndex] = Mathf.Clamp(ConfigManager.DATA_GAMESAVE["teamHealth"][selectedHeroIndex].ToFloat()+percent,0,1);
		Utils.PlayTweens(twnProgHP1,true,true,true);
		
		return true;
	}
	
	public bool RestoreStamina(float percent)
	{
		// Converts to a fraction, adds, clamps and converts back. With a maximum of 100, a stored
		// 30 plus 0.5 becomes 80.
		ConfigManager.DATA_GAMESAVE["teamStamina"][selectedHeroIndex] = Mathf.Clamp(ConfigManager.DATA_GAMESAVE["teamStamina"][selectedHeroIndex].ToFloat()/ConfigManager.teamStaminaMax+percent,0,1)*ConfigManager.teamStaminaMax;
		Utils.PlayTweens(twnProgSTA1,true,true,true);
		return true;
	}

	public bool OnClickConsumable(string id, bool isFree = false, float effectMult =1)
	{
		bool toRefresh = false;
		// The category is the text before the first underscore, so "heal_1" gives "heal". Ids are
		// expected to contain an underscore.
		string tempVal = id.Substring(0, id.IndexOf("_"));

		// check if the user doesn't have enough of the item
		if(!isFree && ConfigManager.DATA_GAMESAVE["consumable"][tempVal][id].ToInt() <=0)
			return false;

		JsonData consumableData = ConfigManager.CONFIG_Equips["consumable"][id];

		// The effects are checked in order on the same hero, so one item can revive and then heal
		// in a single call.
		if(consumableData.ContainsKey("revive") && consumableData["revive"].ToBool() && ConfigManager.DATA_GAMESAVE["teamHealth"][selectedHeroIndex].ToFloat() <=0)
		{
			if (Revive()) toRefresh = true;
		}
		
		if(consumableData.ContainsKey("healthPerc") && ConfigManager.DATA_GAMESAVE["teamHealth"][selectedHeroIndex].ToFloat() >0 && ConfigManager.DATA_GAMESAVE["teamHealth"][selectedHeroIndex].ToFloat()<1)
		{
			// An item that has a revive key heals only a hero whose health is below 0.0011, that
			// is, one Revive has just set to 0.001.
			if(!consumableData.ContainsKey("revive") || ConfigManager.DATA_GAMESAVE["teamHealth"][selectedHeroIndex].ToFloat() < 0.0011f)
			if(Heal(consumableData["healthPerc"].ToFloat()*effectMult)) toRefresh = true;
		}
		
		// Stamina is restored only for a hero with some stamina left who is below the maximum.
		if(consumableData.ContainsKey("staminaPerc") && ConfigManager.DATA_GAMESAVE["teamStamina"][selectedHeroIndex].ToFloat()>0 && ConfigManager.DATA_GAMESAVE["teamStamina"][selectedHeroIndex].ToFloat()/ConfigManager.teamStaminaMax<1)
		{
			if(RestoreStamina(consumableData["staminaPerc"].ToFloat()*effectMult)) toRefresh = true;
		}

		// A booster replaces the saved one only if the slot is empty or the new id sorts later by
		// string.Compare, so "dmg_2" replaces "dmg_1" but not the other way round.
		if(tempVal.In("dmg","tf","exp"))
		{
			string consId = ConfigManager.DATA_GAMESAVE[tempVal+"Booster"].ToString();
			if(string.IsNullOrEmpty(consId) || string.Compare(id,consId) > 0)
			{
				
				ConfigManager.DATA_GAMESAVE[tempVal+"Booster"] = id;
				toRefresh = true;
			}
		}

		// Stock is spent, and the game saved, only if some effect was applied; free video rewards
		// spend nothing.
		if (toRefresh)
		{
			if(!isFree) ConfigManager.DATA_GAMESAVE["consumable"][tempVal][id] = ConfigManager.DATA_GAMESAVE["consumable"][tempVal][id].ToInt()-1;
			ConfigManager.SaveGame ();
			Refresh (true);
		}

		return toRefresh;
	}

}
