/*
 * Runs a cube lottery: the player spends tickets to spin a strip of items, taps to stop it, and
 * receives the item it lands on. OnClickType checks the price and the hero pool, then StartRolling
 * charges tickets, lays out the items and sets moveSpeed. While isStopping is set, Update slows
 * the strip, calls Snap to pick the nearest item and glides the container onto it, then starts
 * PreStop. PreStop grants the reward and, 1.5 s later, calls CompleteStop to show the result
 * popup. Rewarded videos queue 10 extra tickets, which OnApplicationFocus applies. Update also
 * calls RefreshTickets every frame to keep the ticket count and the idle buttons current.
 */
using UnityEngine;
using System.Collections;
using System.Linq;
using System.Collections.Generic;
using UnityEngine.UI;
using System;
using GoogleMobileAds.Api;
using EvneLin;

public class FormLottery : FormBase
{
	/// <summary>
	/// Used as the cube's spin velocity at the start of a roll. Update lerps it down while
	/// stopping.
	/// </summary>
	public const float maxRollTime = 30;
	/// <summary>
	/// Horizontal spacing between items: item i sits at i * (itemWidth + itemGap) + maxDistance.
	/// </summary>
	public const float itemGap = 70f;
	/// <summary>
	/// Snap speed starts at minSnapSpeed and rises by 1200 per second until it reaches this cap.
	/// </summary>
	const float maxSnapSpeed = 400;

	public Image btnStop;
	public ButtonVideoReward btnVideoReward;
	public ListItemCubeType[] cubeTypeButtons;
	public AudioClip acStartRolling;
	public AudioClip acFinishRolling;
	public new AudioSource asStartRolling;
	public TweenPosition twnPos_btnCube;
	public Text txtCubes;
	public GameObject lens;

	public TweenScale twnScale_cube;
	public RandomSpin rSpin_cube;
	public TweenAlpha twnAlpha_flash;
	
	public AvatarHighlight highlight;
	public Transform itemContainer;
	public float itemWidth;
	public float visibleDistance;
	public RectTransform maskRect;

	public Text txtPerDay;
	public Text txtGap;
	public Text txtDesc;
	public Text txtStart;
	public ListItemLottery[] items;

	public Dictionary<string, Sprite> icons;
	public string[] keys;
	public float[] weights;
	public float maxDistance = 500;
	public float maxSpeed = 2000;
	public float moveSpeed = 500;
	/// <summary>
	/// Scales consumable dropChance values onto the same scale as the lottery reward weights. It is
	/// replaced from config on the first enable.
	/// </summary>
	private float consumableWeightFactor = 15;
	public float minSnapSpeed = 200;
	private bool inited;
	/// <summary>
	/// A value of -1 means no item is picked yet. Update calls Snap exactly when stopping has
	/// slowed enough and this is still negative.
	/// </summary>
	private int snapIndex = -1;
	private string rewardLabel = string.Empty;
	/// <summary>
	/// Holds the hero level reached by a higher-level duplicate, or -1 otherwise.
	/// </summary>
	public int leveledUp = -1;

	public bool isRolling;
	/// <summary>
	/// True while idle. RefreshTickets restores the cube-type buttons only in that state.
	/// </summary>
	private bool isRollingCompleted = true;
	public int currentCubeType = -1;
	float warningTime = 2f;
	/// <summary>
	/// A positive value keeps a warning on txtStart. RefreshTickets will not overwrite it with the
	/// idle prompt until it counts down to zero.
	/// </summary>
	float currentWarningTime = -1;

	public TweenAlpha twnAlpha_form;
	public CanvasGroup cgForm;

	private float currentSnapSpeed;
	public string heroId;
	public List<string> forceHeroPool;
	public string forceHeroId;
	public int highestHeroLevel;
	public bool isStopping;
	public CanvasGroup cgButtons;

	public void OnFinishClosing()
	{
		if (cgForm.alpha <= 0)
			gameObject.SetActive(false);
	}

	protected override void Awake ()
	{
		base.Awake ();

		for (int i = 0; i < cubeTypeButtons.Length; i++) {
			cubeTypeButtons [i].index = i;
			// Button i shows medalsPerRoll[i], so the config needs one price per button.
			cubeTypeButtons[i].txtQuantity.text = ConfigManager.CONFIG_Game["lottery"]["medalsPerRoll"][i].ToInt().ToString();
		}
	}

	public override void Open()
	{
		base.Open();
		cgForm.alpha = 0;
		twnAlpha_form.PlayForward();
		cgForm.interactable = true;

		GUIManager.instance.ShowChars(false);
		GUIManager.instance.DisableStartButton();
		lens.SetActive(true);
		twnPos_btnCube.PlayForward();
		// Clears any pending warning so the idle prompt can appear at once.
		currentWarningTime = 0;
		// Drops any reward queued in an earlier session before requesting a new ad.
		isQueuedVideoReward = false;
		Singleton<AdmobManager>.Instance.RequestRewardBasedVideo();
		RefreshTickets();

		rSpin_cube.maxAVel = 1.5f;
		twnScale_cube.transform.localScale = Vector3.one * 0.2f;
		twnScale_cube.transform.gameObject.SetActive(true);
		btnStop.gameObject.SetActive(true);
	}

	public void RefreshTickets()
	{
		int tickets = ConfigManager.DATA_GAMESAVE["lottery"]["tickets"].ToInt();
		txtCubes.text = tickets + "";

		// The idle UI is restored only when no roll is in progress and neither result popup is
		// open. Once the prompt text is set, the inner block stops repeating every frame.
		if (isRollingCompleted && !GUIManager.instance.popUpMisc.isOpened && !GUIManager.instance.popUpUnlock.isOpened)
		{
			rSpin_cube.maxAVel = 1.5f;
			twnScale_cube.transform.localScale = Vector3.one * 0.2f;
			if (isRollingCompleted && txtStart.text != "SELECT CUBE TYPE")
			{
				if (currentWarningTime <= 0)
					txtStart.text = "SELECT CUBE TYPE";
				
				btnStop.raycastTarget = false;
				cgButtons.blocksRaycasts = true;

				for (int i = 0; i < cubeTypeButtons.Length; i++) {
					cubeTypeButtons[i].Show(true, true);
				}

				btnVideoReward.gameObject.SetActive(true);
			}
		}

		if (btnVideoReward.gameObject.activeSelf)
		{
			// The button is available once the cooldown time has passed. Activate is called only
			// when the state actually changes.
			if (ConfigManager.GetVideoRewardAvailTime(VideoReward.Cube) <= DateTime.Now)
			{
				if (!btnVideoReward.isActivated)
				{
					btnVideoReward.txtTime.text = "AVAILABLE";
					btnVideoReward.Activate(true);
				}
			}
			else
			{
				if (btnVideoReward.isActivated)
					btnVideoReward.Activate(false);
				
				btnVideoReward.txtTime.text = "IN " + ConfigManager.GetVideoRewardCooldown(VideoReward.Cube);
			}
		}
	}

	public void OnClickVideoReward()
	{
		if (ConfigManager.GetVideoRewardAvailTime(VideoReward.Cube) < DateTime.Now) {
			// In the editor no ad is shown: the reward is claimed directly and applied through the
			// focus handler.
			if (Application.platform == RuntimePlatform.WindowsEditor)
			{
				if (ConfigManager.ClaimVideoReward(VideoReward.Cube))
				{
					isQueuedVideoReward = true;
					OnApplicationFocus(true);
				}

				return;
			}

			Singleton<AdmobManager>.Instance.ShowRewardBasedVideo(OnFinishVideoReward);
		}
	}

	/// <summary>
	/// Only a finished ad counts. The 10 tickets are added later, in OnApplicationFocus, through
	/// the queued flag.
	/// </summary>
	public void OnFinishVideoReward(AdsCallback ac)
	{
		// Give the reward to the player.
		if (ac != null && ac.result == AdsResult.Finished)
		{
			if (ConfigManager.ClaimVideoReward(VideoReward.Cube))
			{
				RefreshTickets();
				isQueuedVideoReward = true;
			}
		}
	}

	private bool isQueuedVideoReward = false;
	void OnApplicationFocus(bool focus)
	{
		if (focus && isQueuedVideoReward)
		{
			// The flag is cleared first, so each claim adds tickets only once.
			isQueuedVideoReward = false;
			ConfigManager.DATA_GAMESAVE["lottery"]["tickets"] = ConfigManager.DATA_GAMESAVE["lottery"]["tickets"].ToInt() + 10;
			ConfigManager.SaveGame();
			GUIManager.instance.popUpMiscTop.ShowPopUp("CONGRATULATIONS", "You have claimed <color=yellow>10 free cubes</color>.");
		}
	}

	public override void Close()
	{
		base.Close();
		twnAlpha_form.PlayReverse();
		cgForm.interactable = false;
		twnPos_btnCube.PlayReverse();
		btnStop.gameObject.SetActive(false);
		twnScale_cube.transform.gameObject.SetActive(false);

		Debug.Log("CLOSING FORM LOTTERY " + twnScale_cube.enabled);
	}

	void OnEnable(){
		// First enable builds one weighted table: lottery rewards first, then consumables, then a
		// single "hero" entry, so its length is rewards + consumables + 1. Example: reward weights
		// 10 and 30, plus one consumable with dropChance 2 and factor 15 (weight 30), give a total
		// of 70.
		if (!inited){
			consumableWeightFactor = ConfigManager.CONFIG_Game["consumableLotteryRate"].ToFloat();
			inited = true;

			icons = new Dictionary<string, Sprite>();
			float maxweight = 0;
			
			weights = new float[ConfigManager.CONFIG_Game["lottery"]["rewards"].Count + ConfigManager.CONFIG_Equips["consumable"].Count + 1];
			keys = new string[weights.Length];
			
			int m = 0;
			for(int i = 0; i < ConfigManager.CONFIG_Game["lottery"]["rewards"].Count; i ++){
				weights[i] = ConfigManager.CONFIG_Game["lottery"]["rewards"][i].ToFloat();
				maxweight += weights[i];
				keys[i] = ConfigManager.CONFIG_Game["lottery"]["rewards"].GetKeyByIndex(i);
				m++;
			}
			
			for(int i = 0; i < ConfigManager.CONFIG_Equips["consumable"].Count; i ++){
				weights[m] = ConfigManager.CONFIG_Equips["consumable"][i]["dropChance"].ToFloat() * consumableWeightFactor;
				maxweight += weights[m];
				keys[m] = ConfigManager.CONFIG_Equips["consumable"].GetKeyByIndex(i);
				m++;
			}
			
			// The hero weight is a quarter of the sum of the others, which is a fifth of the final
			// total. In the example it is 17.5 out of 87.5.
			weights[m] = maxweight * 0.25f;
			keys[m] = "hero";
			
			// Icons are keyed by item id. Dictionary.Add throws on a duplicate key, so character
			// keys must not repeat "rp", "gold" or any consumable key.
			icons.Add("rp", Resources.Load<Sprite>("Prefabs/GUI/Shared/rep_icon"));
			icons.Add("gold", Resources.Load<Sprite>("Prefabs/GUI/Shared/GoldBundle"));
			for(int i = 0; i < ConfigManager.CONFIG_CHARACTERS.Count; i ++){
				string key = ConfigManager.CONFIG_CHARACTERS.GetKeyByIndex(i);
				icons.Add(key, Resources.Load<Sprite>("Prefabs/GUI/Avatar/Square/" + key));
			}
			
			for(int i = 0; i < ConfigManager.CONFIG_Equips["consumable"].Count; i ++){
				string key = ConfigManager.CONFIG_Equips["consumable"].GetKeyByIndex(i);
				icons.Add(key, Resources.Load<Sprite>("Prefabs/GUI/Equip/Consumable/" + key));
			}
		}
		
		// Every enable hides all items until a roll lays them out.
		for(int i = 0; i < items.Length; i ++){
			items[i].cg.alpha = 0;
		}
		
		twnAlpha_flash.GetComponent<Image>().SetAlpha(0);
		
		txtStart.gameObject.SetActive(true);
	}

	protected override void Update ()
	{
		base.Update ();

		// Stopping runs in phases: slow down until below minSnapSpeed, pick the snap target once,
		// glide to it, then lock in place and start PreStop.
		if (isStopping)
		{
			if (moveSpeed > minSnapSpeed)
			{
				// Each frame removes a fraction dt*0.5 of the speed. From 2000 it takes about 4.6
				// s to fall below 200, since ln(10)/0.5 ≈ 4.6.
				moveSpeed = Mathf.Lerp(moveSpeed, 0, Time.deltaTime * 0.5f);
				rSpin_cube.maxAVel = Mathf.Lerp(rSpin_cube.maxAVel, 0, Time.deltaTime * 1.28f);
			}
			else if (snapIndex < 0)
			{
				Snap();
			}
			else if (Vector3.Distance(-items[snapIndex].transform.localPosition, itemContainer.localPosition) > 1)
			{
				if (currentSnapSpeed < maxSnapSpeed)
					currentSnapSpeed += Time.deltaTime * 1200;

				itemContainer.localPosition = Vector3.MoveTowards(itemContainer.localPosition, -items[snapIndex].transform.localPosition, Time.deltaTime * currentSnapSpeed);
			}
			else{
				// StartCoroutine runs PreStop up to its first yield at once, so isStopping is
				// already false by the next Update and PreStop starts only once.
				itemContainer.localPosition = -items[snapIndex].transform.localPosition;
				StartCoroutine(PreStop());
			}
		}

		if(currentWarningTime > 0)
			currentWarningTime -= Time.deltaTime;

		RefreshTickets();
	}

	public void Snap()
	{
		currentSnapSpeed = minSnapSpeed;
		
		// Picks the item whose local x is closest to the container origin. If none is nearer than
		// 9999, snapIndex stays -1 and Snap is retried on the next frame.
		float min = 9999;
		int index = -1;
		for (int i = 0; i < items.Length; i++) {
			if (Mathf.Abs(items[i].transform.localPosition.x) < min) {
				min = Mathf.Abs(items[i].transform.localPosition.x);
				index = i;
			}
		}
		
		snapIndex = index;
		moveSpeed = 0;
	}

	IEnumerator PreStop()
	{
		items[snapIndex].transform.localScale = Vector3.one * 1.3f;
		// Reparenting out and back makes the item the container's last child, so it draws above
		// its neighbours.
		items [snapIndex].transform.SetParent (itemContainer.parent);
		items [snapIndex].transform.SetParent (itemContainer);

		leveledUp = -1;

		// Fixed ids grant currency. Consumable ids add one to the saved count under their
		// category. Any other id is treated as a hero.
		switch (items[snapIndex].itemId)
		{
		case "rp":
			rewardLabel = "50 RP";
			ConfigManager.AddCurrency(CurrencyType.rep, 50, true);
			break;
		case "gold500":
			rewardLabel = "500 GOLD";
			ConfigManager.AddCurrency(CurrencyType.gold, 500, true);
			break;
		case "gold1500":
			rewardLabel = "1500 GOLD";
			ConfigManager.AddCurrency(CurrencyType.gold, 1500, true);
			break;
		default:
			if (ConfigManager.CONFIG_Equips["consumable"].ContainsKey(items[snapIndex].itemId))
			{
				rewardLabel = ConfigManager.CONFIG_Equips["consumable"][items[snapIndex].itemId]["name"].ToString().ToUpper();
				// The category is the part of the id before the first underscore, so consumable
				// ids must contain one or Substring throws.
				string catId = items[snapIndex].itemId.Substring(0, items[snapIndex].itemId.IndexOf("_"));
				
				ConfigManager.DATA_GAMESAVE["consumable"][catId][items[snapIndex].itemId] = ConfigManager.DATA_GAMESAVE["consumable"][catId][items[snapIndex].itemId].ToInt() + 1;
				ConfigManager.SaveGame();
			}
			else if (ConfigManager.DATA_GAMESAVE["bosses"][items[snapIndex].heroId]["unlocked"].ToBool()) // Duplicate
			{
				// Level up with exp
				bool isLower = false;
				// GetHeroLevel is fractional: the integer part is the level and the fraction is
				// progress toward the next level. Example: 3.4 with expLevels[3]=300 and
				// expLevels[4]=500 gives totalExpNeeded 200 and expHas 80, so a rolled level 5
				// sets exp to expLevels[5]+80.
				if (items[snapIndex].heroLevel > ConfigManager.GetHeroLevel(items[snapIndex].heroId))
				{
					float realLevel = ConfigManager.GetHeroLevel(items[snapIndex].heroId);

					// Current level
					int totalExpNeeded = ConfigManager.CONFIG_Game["expLevels"][(int)realLevel + 1].ToInt() - ConfigManager.CONFIG_Game["expLevels"][(int)realLevel].ToInt();
					int expHas = Mathf.FloorToInt((realLevel - Mathf.Floor(realLevel)) * totalExpNeeded);
					
					ConfigManager.DATA_GAMESAVE["bosses"][items[snapIndex].heroId]["exp"] = (double)(ConfigManager.CONFIG_Game["expLevels"][items[snapIndex].heroLevel].ToFloat() + expHas);
					isLower = false;
					leveledUp = items[snapIndex].heroLevel;
					heroId = items[snapIndex].heroId;
					rewardLabel = ConfigManager.CONFIG_CHARACTERS[items[snapIndex].heroId]["name"].ToString().ToUpper();
				}
				else{
					isLower = true;
				}
				
				// The first duplicate of a hero awakens it, whatever its level. After that, a
				// duplicate at or below the current level grants dup*(heroLevel+1) exp; for
				// example, dup 20 and heroLevel 2 give 60.
				if (ConfigManager.DATA_GAMESAVE["bosses"][items[snapIndex].heroId]["isTransUnlocked"].ToBool()){
					if (isLower){
						float dupExp = ConfigManager.CONFIG_Game["lottery"]["dup"].ToFloat() * (items[snapIndex].heroLevel + 1);
						ConfigManager.AddExp(items[snapIndex].heroId, dupExp);
						rewardLabel = ((int)dupExp) + " EXP\n(DUPLICATION)";
						ConfigManager.SaveGame();
					}
				}
				else{
					ConfigManager.DATA_GAMESAVE["bosses"][items[snapIndex].heroId]["isTransUnlocked"] = true;
					ConfigManager.SaveGame();
					
					rewardLabel = ConfigManager.CONFIG_CHARACTERS[items[snapIndex].heroId]["name"].ToString().ToUpper() + "\n<color=#00DDFF>>> AWAKEN <<</color>";
					
					Singleton<GoogleAnalyticManager>.Instance.ReportEvent(EventCategory.HeroAwakened, "heroId: " + items[snapIndex].heroId);
					heroId = items[snapIndex].heroId;
				}
			}
			else{
				// A hero not yet unlocked is simply unlocked.
				UnlockHero(items[snapIndex].heroId);
				heroId = items[snapIndex].heroId;
				rewardLabel = ConfigManager.CONFIG_CHARACTERS[items[snapIndex].heroId]["name"].ToString().ToUpper();
			}
			break;
		}

		// Only the snapped item keeps a label.
		items[snapIndex].txtLabel.text = rewardLabel;

		for (int i = 0; i < items.Length; i++) {
			if (i != snapIndex)
				items[i].txtLabel.text = string.Empty;
		}

		highlight.transform.localScale = Vector3.one * 1.3f;
		highlight.Play();

		moveSpeed = 0;
		isStopping = false;
		isRolling = false;
		
		for (int i = 0; i < items.Length; i++) {
			// The snapped item is fully shown, its direct neighbours are at half alpha and the
			// rest are hidden. Neighbours wrap around, so with 5 items and a snap on 0, items 1
			// and 4 are at 0.5.
			items[i].cg.alpha = (snapIndex == i) ? 1 : (((snapIndex == 0 && i == items.Length - 1) || (snapIndex == items.Length - 1 && i == 0) || Mathf.Abs(snapIndex - i) == 1) ? 0.5f : 0);
		}
		
		txtStart.gameObject.SetActive(false);

		// Reuses the gift form's finish clip.
		AudioManager.instance.Play(GUIManager.instance.formGift.acGiftOpenFinish);
		InputManager.isKeysEnabled = true;

		// The result stays visible for 0.75 s, then the cube shrinks to zero, and 0.75 s later
		// CompleteStop shows the popup.
		yield return new WaitForSeconds(0.75f);

		twnScale_cube.from = twnScale_cube.transform.localScale;
		twnScale_cube.to = Vector3.zero;
		twnScale_cube.PlayFromStart();

		yield return new WaitForSeconds(0.75f);
		CompleteStop();
	}

	public void CompleteStop()
	{
		isRollingCompleted = true;
		// PreStop sets heroId when a hero is unlocked, awakened or raised in level. Exp-only
		// duplicates leave it empty and use the misc popup instead.
		if (!string.IsNullOrEmpty(heroId))
		{
			GUIManager.instance.popUpUnlock.ShowPopUp(
				"CONGRATULATIONS!",
				"You have unlocked:\n<color=yellow>" + rewardLabel.ToUpper() + "</color>",
				OnClosePopUp
			);

			// This is the index in baseHeroIds. If the hero is not listed, -1 matches no
			// container, so all are hidden.
			int index = new List<string>(ConfigManager.baseHeroIds).IndexOf(heroId);
			GUIManager.instance.popUpUnlock.heroId = heroId;
			GUIManager.instance.popUpUnlock.ShowStars(heroId);

			for (int i = 0; i < GUIManager.instance.popUpUnlock.heroContainers.Length; i++) {
				GUIManager.instance.popUpUnlock.heroContainers[i].SetActive(i == index);
				if (i == index)
				{
					Utils.PlayTweens(GUIManager.instance.popUpUnlock.heroContainers[i].GetComponentsInChildren<UITweener>(), true, true);
				}
			}

			// Cleared so the next roll only shows the hero popup if it sets a new hero.
			heroId = null;
		}
		else{
			GUIManager.instance.popUpMisc.ShowPopUp(
				"CONGRATULATIONS!",
				"You have been rewarded:\n<color=yellow>" + rewardLabel.ToUpper() + "</color>",
				OnClosePopUp
			);
		}

		// Reset so the next stop picks a fresh target through Snap.
		snapIndex = -1;
		itemContainer.gameObject.SetActive(false);
		highlight.gameObject.SetActive(false);
		RefreshTickets();
	}

	void OnClosePopUp(bool answer)
	{
		txtStart.gameObject.SetActive(true);
	}

	public void UnlockHero(string heroId)
	{
		ConfigManager.DATA_GAMESAVE["bosses"][heroId]["unlocked"] = true;
		ConfigManager.SaveGame();
		Singleton<GoogleAnalyticManager>.Instance.ReportEvent(EventCategory.HeroUnlocked, "heroId: " + heroId);
	}

	public void StartRolling(bool isFree = false)
	{
		// A second start while a roll is running is ignored.
		if(isRolling)
			return;

		InputManager.isKeysEnabled = false;
		leveledUp = -1;

		float exp = ConfigManager.DATA_GAMESAVE["accountExp"].ToFloat();
		highestHeroLevel = (int)ConfigManager.GetHeroLevelByExp(exp);

		for (int i = 0; i < cubeTypeButtons.Length; i++) {
			cubeTypeButtons[i].Show(false, i != currentCubeType);
		}

		btnVideoReward.gameObject.SetActive(false);

		cgButtons.blocksRaycasts = false;

		asStartRolling = AudioManager.instance.Play(acStartRolling);
		asStartRolling.loop = true;

		int crystals = ConfigManager.DATA_GAMESAVE["lottery"]["tickets"].ToInt();
		int price = ConfigManager.CONFIG_Game["lottery"]["medalsPerRoll"][currentCubeType].ToInt();
		if(crystals < price && !isFree)
			return;

		itemContainer.gameObject.SetActive(true);
		itemContainer.localPosition = Vector3.zero;
		// maxDistance is half the strip length. For example, 10 items of width 100 with gap 70
		// give (10*170-70)/2 = 815.
		maxDistance = (( items.Length * (itemWidth + itemGap) ) - itemGap) / 2f;

		visibleDistance =  itemWidth / 2f;

		forceHeroPool = null;
		forceHeroId = null;
		// On the first ever roll, the pool holds every locked hero. Cube type 2 replaces it with
		// every hero not yet awakened. Otherwise the second roll forces a fixed hero id. These are
		// set before SetRandomData runs on the items.
		int rollsMade = ConfigManager.DATA_GAMESAVE["lottery"]["rollsMade"].ToInt();
		if (rollsMade == 0)
		{
			forceHeroPool = new List<string>();
			for (int i = 0; i < ConfigManager.DATA_GAMESAVE["bosses"].Count; i++) {
				if (!ConfigManager.DATA_GAMESAVE["bosses"][i]["unlocked"].ToBool())
					forceHeroPool.Add(ConfigManager.DATA_GAMESAVE["bosses"].GetKeyByIndex(i));
			}
		}

		if (currentCubeType == 2)
		{
			forceHeroPool = new List<string>();
			for (int i = 0; i < ConfigManager.DATA_GAMESAVE["bosses"].Count; i++) {
				if (!ConfigManager.DATA_GAMESAVE["bosses"][i]["isTransUnlocked"].ToBool())
					forceHeroPool.Add(ConfigManager.DATA_GAMESAVE["bosses"].GetKeyByIndex(i));
			}
		}
		else if (rollsMade == 1)
		{
			forceHeroId = "Goku";
		}

		// The roll counter also advances on free rolls, but tickets are deducted only for paid
		// ones.
		ConfigManager.DATA_GAMESAVE["lottery"]["rollsMade"] = rollsMade + 1;
		if (!isFree)
			ConfigManager.DATA_GAMESAVE["lottery"]["tickets"] = crystals - price;
		ConfigManager.SaveGame();
		for (int i = 0; i < items.Length; i++) {
			// Item 0 starts at maxDistance, and each next item sits one item width plus gap
			// further out. With the example above, item 1 is at 985.
			items[i].transform.localPosition = new Vector3(i * (itemWidth + itemGap) + maxDistance, 0, 0);
			items[i].index = i;
			items[i].SetRandomData();
			items[i].transform.localScale = Vector3.one;
		}

		moveSpeed = maxSpeed;
		isRolling = true;
		
		highlight.gameObject.SetActive(false);

		txtStart.text = "TAP TO STOP";
		btnStop.raycastTarget = true;

		twnScale_cube.from = Vector3.one * 0.2f;
		twnScale_cube.to = Vector3.one;
		twnScale_cube.PlayFromStart();
		rSpin_cube.maxAVel = maxRollTime;
		rSpin_cube.InitSpin();

		isRollingCompleted = false;

		RefreshTickets();
	}

	public void StopRolling()
	{
		// From here Update handles the slowdown, snap and reward.
		isStopping = true;
		txtStart.text = "STOPPING...";
		btnStop.raycastTarget = false;
		
		twnAlpha_flash.PlayFromStart();
		
		// The looping start sound fades out while the finish clip plays.
		AudioManager.instance.FadeOut(asStartRolling, 0.1f);
		AudioManager.instance.Play(acFinishRolling);
	}

	public void OnClickButton()
	{
		if(!isStopping && isRolling)
			StopRolling();
	}

	public void OnClickType(int index)
	{
		currentCubeType = index;

		int crystals = ConfigManager.DATA_GAMESAVE["lottery"]["tickets"].ToInt();
		int price = ConfigManager.CONFIG_Game["lottery"]["medalsPerRoll"][index].ToInt();

		if (crystals >= price)
		{
			// Type 2 needs at least one hero not yet awakened. If there is none, the warning stays
			// for warningTime, which is 2 s.
			if (currentCubeType == 2) 
			{
				bool hasPool = false;
				for (int i = 0; i < ConfigManager.DATA_GAMESAVE["bosses"].Count; i++) {
					if (!ConfigManager.DATA_GAMESAVE["bosses"][i]["isTransUnlocked"].ToBool())
					{
						hasPool = true;
						break;
					}
				}

				if (hasPool){
					StartRolling ();
				}else{
					txtStart.text = "<color=#FF9999>ALL HEROES AWAKENED</color>";
					currentWarningTime = warningTime;
				}
			} else {
				StartRolling ();
			}
		}
		else{
			txtStart.text = "<color=#FF9999>NOT ENOUGH CUBES (" + crystals + "/" + price + ")</color>";
			currentWarningTime = warningTime;
		}
	}

	public override bool ProcessKey (KeyCode key)
	{
		// Escape is swallowed during a roll, so the form cannot be closed mid-spin.
		if (key == KeyCode.Escape) {
			if (isRolling)
				return true;
		}

		return base.ProcessKey (key);
	}
}
