/*
 * Runs the cube shop screen. OnEnable builds one card per gacha_pack config entry and decides
 * which cards are visible, badged and selected. ShowInfoCube and ResetAmount then fill the detail
 * panel and pick the buy, open and open-all buttons from the save data. Opening a cube needs
 * GetIndexReward first, which rolls a weighted index and rebuilds the static
 * cubeComponentInfoList, then SaveDataReward, which pays for the cube and grants the entry at that
 * index. OpenAll repeats that pair through the congratulation popup, tallying into
 * listRewardsOpenAll, and shows a grouped summary when no cubes remain.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using LitJson;
using UnityEngine;
using UnityEngine.UI;


public class FormCube : FormBase2 {
    #region Static Properties
    /// <summary>
    /// Cached by the instance getter after the first scene search.
    /// </summary>
    private static FormCube _instance;

    /// <summary>
    /// Looks up the first FormCube returned by the scene search on first access, then returns the
    /// cached reference.
    /// </summary>
    public static FormCube instance {
        get {
            if (_instance == null) {
                _instance = EvneLin.Utils.FindSceneObjectsOfTypeAll<FormCube>()[0];
            }
            return _instance;
        }
    }
    #endregion

    /// <summary>
    /// Position in listTypeCube of the card shown in the detail panel. ResetAmount, GetIndexReward,
    /// SaveDataReward and the buy/open methods all read the current cube id through it.
    /// </summary>
    public int indexCardSelected;
    /// <summary>
    /// Seconds since the last congratulation popup during open-all. OnClosePopUpCongrat_OpenAll
    /// resets it and Update advances it.
    /// </summary>
    private float timeClosePopUpCongratulation;
    /// <summary>
    /// Time left until the next midnight in server time, formatted HH:MM:SS by Update.
    /// </summary>
    public string countdownDaily;
    public Text namCubeActive;
    public Text infoCubeActive;
    public Image imageCubeActive;
    public Text amountCubeActive;
    public Text countDestinyText;
    public Text costText;
    public Image costTypeImage;
    public Button buyButton;
    public Button openButton;
    public Button openAllButton;
    public GameObject topPrizes;
    public FactoryObject factoryTypeCube;
    public ScrollRect scrollTypeCube;
    public CardCube[] listTypeCube;
    public CardCube[] listTopPrizes;
    public FactoryObject factoryRewardSummaryOpenAll;
    public GameObject[] titleSummaryOpenAll;
    public GameObject[] typeSummaryOpenAll;
    public GameObject popupSummaryOpenAll;
    /// <summary>
    /// Non-null only from OpenAll until ClosePopupSummaryOpenAll. The key is the reward id, or the
    /// currency type for pack rewards. Being non-null is also what turns on the popup auto-close in
    /// Update.
    /// </summary>
    public Dictionary<string, RewardOpenAll> listRewardsOpenAll;
    /// <summary>
    /// Static weighted reward table that each GetIndexReward call rebuilds for the selected cube.
    /// SaveDataReward reads it with the index that call returned.
    /// </summary>
    public static List<CubeComponentInfo> cubeComponentInfoList;
    /// <summary>
    /// Set when entering from the planet or arena screen. OnEnable then forces card 4, sets the top
    /// bar back target and stops owned cubes from taking the selection.
    /// </summary>
    public bool isBackFormPlanet;
    public bool isBackFormArena;

    #region LifeCycle
    public void OnEnable() {
        AnalyticManager.SetScreen(ScreenName.Cubes);
        timeClosePopUpCongratulation = 0f;

        // Zero is treated as unset, so the first visit starts on card 1. The single-cube rule
        // further down can still set it back to 0.
        if (indexCardSelected == 0) {
            indexCardSelected = 1;
        }
        popupSummaryOpenAll.SetActive(false);
        // Scales the top-prizes panel with aspect ratio and clamps it to at most 1. For example,
        // 4:3 (1.33) gives 0.85, and 1.77 gives 0.15 × 0.44 / 0.44 + 0.85 = 1.0.
        float _scaleTopPrizes = 0.15f * ((float) Screen.width / Screen.height - 1.33f) / 0.44f + 0.85f;
        topPrizes.transform.localScale = new Vector3(Mathf.Clamp(_scaleTopPrizes, 0f, 1f), Mathf.Clamp(_scaleTopPrizes, 0f, 1f), 1f);

        //Create type of cube
        factoryTypeCube.CreateObj(ConfigManager.CONFIG_Equips["gacha_pack"].Count);
        // Rebuilt on every enable so the cards always match the current config and save data.
        listTypeCube = new CardCube[ConfigManager.CONFIG_Equips["gacha_pack"].Count];
        for (int i = 0; i < ConfigManager.CONFIG_Equips["gacha_pack"].Count; i++) {
            listTypeCube[i] = factoryTypeCube.listComponents[i].GetComponent<CardCube>();
            // Stacks cards 152 units apart from the top: card 0 sits at y 608 and card 2 at y 304.
            listTypeCube[i].transform.localPosition = new Vector3(listTypeCube[i].transform.localPosition.x, 608 - 152 * i, listTypeCube[i].transform.localPosition.z);
            listTypeCube[i].idCard = i;
            listTypeCube[i].idCube = ConfigManager.CONFIG_Equips["gacha_pack"].GetKeyByIndex(i);
            listTypeCube[i].imageCube.sprite = Resources.Load<Sprite>("Prefabs/GUI2/ItemIcons/" + ConfigManager.CONFIG_Equips["gacha_pack"].GetKeyByIndex(i));
            listTypeCube[i].nameCube.text = ConfigManager.CONFIG_Equips["gacha_pack"][i]["name"].ToString();
            listTypeCube[i].info.text = ConfigManager.CONFIG_Equips["gacha_pack"][i]["shortDesc"].ToString();
            // Copied to a local so each click handler captures its own card. A for-loop variable
            // is shared across iterations, so capturing it would point every handler at the final
            // value.
            CardCube card = listTypeCube[i];
            listTypeCube[i].GetComponent<Button>().onClick.AddListener(() => {
                ShowInfoCube(card);
            });

            // A locked pack starts hidden. Owning one, or being able to afford a frag_destiny
            // price, turns it back on below.
            if (ConfigManager.CONFIG_Equips["gacha_pack"][i]["isLocked"].ToBool()) {
                listTypeCube[i].gameObject.SetActive(false);
            } else {
                listTypeCube[i].gameObject.SetActive(true);
            }
            // An owned cube shows its badge. It also takes the selection unless the player is
            // returning from planet, arena or the spin screen. Because the loop runs in order, the
            // last owned card wins.
            if (ConfigManager.DATA_GAMESAVE["gacha"][listTypeCube[i].idCube].ToInt() > 0) {
                listTypeCube[i].noteObj.SetActive(true);
                listTypeCube[i].gameObject.SetActive(true);
                if (!isBackFormPlanet && !isBackFormArena && GUIManager2.formLast != FormCubeSpin.instance) {
                    indexCardSelected = i;
                }
            } else {
                listTypeCube[i].noteObj.SetActive(false);
            }
            // A frag_destiny-priced pack counts as ready when the saved frag_destiny balance
            // covers its price.
            if (ConfigManager.CONFIG_Equips["gacha_pack"][listTypeCube[i].idCube].ContainsKey("currencyType")
                && ConfigManager.CONFIG_Equips["gacha_pack"][listTypeCube[i].idCube]["currencyType"].ToString() == "frag_destiny"
                && ConfigManager.DATA_GAMESAVE["frag_destiny"].ToInt() >= ConfigManager.CONFIG_Equips["gacha_pack"][listTypeCube[i].idCube]["price"].ToInt()) {
                listTypeCube[i].noteObj.SetActive(true);
                listTypeCube[i].gameObject.SetActive(true);
            }
            // Badged cards move to the top and the rest to the bottom. Each move pushes earlier
            // ones down, so if cards 1 and 3 are badged the order starts 3, 1.
            if (listTypeCube[i].noteObj.activeSelf) {
                listTypeCube[i].transform.SetAsFirstSibling();
            } else {
                listTypeCube[i].transform.SetAsLastSibling();
            }
            // Holding exactly one of the first pack hides every other card and selects card 0.
            // This check runs on every iteration, so it overrides any earlier selection.
            if (ConfigManager.DATA_GAMESAVE["gacha"][listTypeCube[0].idCube].ToInt() == 1 && i != 0) {
                listTypeCube[i].gameObject.SetActive(false);
                indexCardSelected = 0;
            }
            // Every card starts in the unselected look of white text at half alpha with no
            // highlight. ShowInfoCube then highlights the chosen one.
            listTypeCube[i].nameCube.color = Color.white;
            listTypeCube[i].info.color = Color.white;
            listTypeCube[i].nameCube.SetAlpha(0.5f);
            listTypeCube[i].info.SetAlpha(0.5f);
            listTypeCube[i].imageActive.gameObject.SetActive(false);
        }
        // After the loop, card 0 is moved back to the very top whenever any of it is owned, ahead
        // of other badged cards.
        if (ConfigManager.DATA_GAMESAVE["gacha"][listTypeCube[0].idCube].ToInt() > 0) {
            listTypeCube[0].transform.SetAsFirstSibling();
        }

        // Returning from planet or arena always ends on card 4 and sets the back target, whatever
        // was chosen above.
        if (isBackFormPlanet) {
            TopBar.backFormSpec = FormPlanet.instance;
            indexCardSelected = 4;
        } else if (isBackFormArena) {
            TopBar.backFormSpec = FormArena.instance;
            indexCardSelected = 4;
        }
        // Here the card passed in equals listTypeCube[indexCardSelected], so the "restore old
        // card" step in ShowInfoCube acts on that same card before highlighting it.
        ShowInfoCube(listTypeCube[indexCardSelected]);

        //animation
        for (int i = 0; i < listTypeCube.Length; i++) {
            // The entrance animation is staggered by on-screen order: the card at sibling index 5
            // starts 0.2 s after the first.
            listTypeCube[i].tweenAlpha.delay = 0.04f * listTypeCube[i].transform.GetSiblingIndex();
            listTypeCube[i].tweenAlpha.PlayFromStart();
            listTypeCube[i].tweenPosition.delay = 0.04f * listTypeCube[i].transform.GetSiblingIndex();
            listTypeCube[i].tweenPosition.PlayFromStart();
        }

        //Set scroll at top
        scrollTypeCube.verticalNormalizedPosition = 1f;
        // Both tutorial steps are reported each time the screen opens.
        TutorialManagerGUI.OnFinishAction(TutorialActionGUI.OpenScreenCube);
        TutorialManagerGUI.OnFinishAction(TutorialActionGUI.OpenScreenCube_second);
    }

    /// <summary>
    /// A null card re-shows the current selection. The previously selected card is restored before
    /// indexCardSelected changes. Otherwise the old card would keep its highlight and black text.
    /// </summary>
    public void ShowInfoCube(CardCube cardCube) {
        if (cardCube == null) {
            cardCube = listTypeCube[indexCardSelected];
        }
        listTypeCube[indexCardSelected].imageActive.gameObject.SetActive(false);
        listTypeCube[indexCardSelected].nameCube.color = Color.white;
        listTypeCube[indexCardSelected].info.color = Color.white;
        // The old card's alpha reflects ownership: full when at least one is held, half when none
        // is.
        if (ConfigManager.DATA_GAMESAVE["gacha"][listTypeCube[indexCardSelected].idCube].ToInt() > 0) {
            listTypeCube[indexCardSelected].nameCube.SetAlpha(1f);
            listTypeCube[indexCardSelected].info.SetAlpha(1f);
        } else {
            listTypeCube[indexCardSelected].nameCube.SetAlpha(0.5f);
            listTypeCube[indexCardSelected].info.SetAlpha(0.5f);
        }

        // idCard was set to the card's array position in OnEnable, so it is a valid index into
        // listTypeCube.
        indexCardSelected = cardCube.idCard;
        cardCube.imageActive.gameObject.SetActive(true);
        listTypeCube[indexCardSelected].nameCube.color = Color.black;
        listTypeCube[indexCardSelected].info.color = Color.black;
        cardCube.nameCube.SetAlpha(1f);
        cardCube.info.SetAlpha(1f);

        // Destiny counter and open button start reset. ResetAmount turns them back on for
        // frag_destiny packs.
        countDestinyText.gameObject.SetActive(false);
        openButton.interactable = true;
        namCubeActive.text = ConfigManager.CONFIG_Equips["gacha_pack"][cardCube.idCube]["name"].ToString();
        infoCubeActive.text = ConfigManager.CONFIG_Equips["gacha_pack"][cardCube.idCube]["desc"].ToString();
        imageCubeActive.sprite = Resources.Load<Sprite>("Prefabs/GUI2/ItemIcons/" + cardCube.idCube);
        amountCubeActive.text = string.Empty + ConfigManager.DATA_GAMESAVE["gacha"][cardCube.idCube].ToInt();
        // Fills one slot per configured top prize and hides the leftover slots. A pack with two
        // prizes shows slots 0 and 1 only.
        for (int i = 0; i < listTopPrizes.Length; i++) {
            if (i < ConfigManager.CONFIG_Equips["gacha_pack"][cardCube.idCube]["topPrizes"].Count) {
                listTopPrizes[i].gameObject.SetActive(true);
                listTopPrizes[i].tweenAlpha.PlayFromStart();
                listTopPrizes[i].imageCube.sprite = Resources.Load<Sprite>("Prefabs/GUI2/ItemIcons/" + ConfigManager.CONFIG_Equips["gacha_pack"][cardCube.idCube]["topPrizes"].GetKeyByIndex(i));
                listTopPrizes[i].imageType.sprite = Resources.Load<Sprite>("Prefabs/GUI2/TopPrizesBase");
                // No item icon means the prize is a hero. The id loses its "_gacha" suffix and is
                // looked up in CONFIG_CHARACTERS for a rarity frame and portrait.
                if (listTopPrizes[i].imageCube.sprite == null) {
                    string key = ConfigManager.CONFIG_Equips["gacha_pack"][cardCube.idCube]["topPrizes"].GetKeyByIndex(i).Replace("_gacha", string.Empty);
                    listTopPrizes[i].imageType.sprite = Resources.Load<Sprite>("Prefabs/GUI2/HeroRare/" + ConfigManager.CONFIG_CHARACTERS[key]["rare"].ToString());
                    listTopPrizes[i].imageCube.sprite = ConfigManager.GetHeroSprite(key, HeroSprite.CubeTopPrizePortrait);
                }
                // The slot label is the topPrizes value for that id, not its name.
                listTopPrizes[i].nameCube.text = string.Empty + ConfigManager.CONFIG_Equips["gacha_pack"][cardCube.idCube]["topPrizes"][i].ToString();
            } else {
                listTopPrizes[i].gameObject.SetActive(false);
            }
        }
        // Runs after indexCardSelected is updated, because ResetAmount reads the selection from
        // it.
        ResetAmount();

        if (cardCube.idCube == "gacha_tutorial") {
            //Condition for Tutorial
            TutorialManagerGUI.OnFinishAction(TutorialActionGUI.SelectCubeType_tutorial);
        }
    }

    /// <summary>
    /// Keeps the daily countdown current and closes open-all popups on a timer.
    /// </summary>
    protected override void Update() {
        base.Update();
        // Counts down only while no daily cube is held. It writes into card 1's info text, which
        // relies on that card holding the daily pack. For example, server time 22:15:30 shows
        // "Free in 01:44:30".
        if (ConfigManager.DATA_GAMESAVE["gacha"]["gacha_daily"].ToInt() == 0) {
            DateTime timeNow = FirebaseMP.GetServerTime();

            // Midnight of the next day, so the span is always under one day and Hours, Minutes and
            // Seconds cover it.
            DateTime midnight = timeNow.AddDays(1).Date;

            TimeSpan time_available = midnight - timeNow;

            countdownDaily = time_available.Hours.ToString("D2") + ":"
                + time_available.Minutes.ToString("D2") + ":"
                + time_available.Seconds.ToString("D2");
            listTypeCube[1].info.text = "Free in " + countdownDaily;
        }
        // While an open-all tally exists, each congratulation popup is closed 1.8 s after it was
        // shown. This lets the chain advance without a tap.
        if (listRewardsOpenAll != null) {
            timeClosePopUpCongratulation += Time.deltaTime;
            if (timeClosePopUpCongratulation > 1.8f) {
                PopUpCongratulation.instance.Close();
            }
        }
    }

    /// <summary>
    /// The params signature lets PopUpBuy call it as its close callback. Owning cubes shows Open,
    /// plus Open All at two or more. With none owned, a frag_destiny pack shows Open, disabled when
    /// unaffordable; any other priced pack shows Buy with its cost; an unpriced pack shows neither.
    /// </summary>
    public void ResetAmount(params object[] parameters) {
        amountCubeActive.text = string.Empty + ConfigManager.DATA_GAMESAVE["gacha"][listTypeCube[indexCardSelected].idCube].ToInt();
        openButton.interactable = true;
        openAllButton.gameObject.SetActive(false);
        if (ConfigManager.DATA_GAMESAVE["gacha"][listTypeCube[indexCardSelected].idCube].ToInt() > 0) {
            buyButton.gameObject.SetActive(false);
            openButton.gameObject.SetActive(true);
            openAllButton.gameObject.SetActive(ConfigManager.DATA_GAMESAVE["gacha"][listTypeCube[indexCardSelected].idCube].ToInt() >= 2);
            listTypeCube[indexCardSelected].noteObj.SetActive(true);
        } else {
            if (ConfigManager.CONFIG_Equips["gacha_pack"][listTypeCube[indexCardSelected].idCube].ContainsKey("price")) {
                if (ConfigManager.CONFIG_Equips["gacha_pack"][listTypeCube[indexCardSelected].idCube]["currencyType"].ToString() == "frag_destiny") {
                    buyButton.gameObject.SetActive(false);
                    openButton.gameObject.SetActive(true);
                    if (ConfigManager.DATA_GAMESAVE["frag_destiny"].ToInt() < ConfigManager.CONFIG_Equips["gacha_pack"][listTypeCube[indexCardSelected].idCube]["price"].ToInt()) {
                        openButton.interactable = false;
                        listTypeCube[indexCardSelected].noteObj.SetActive(false);
                    } else {
                        listTypeCube[indexCardSelected].noteObj.SetActive(true);
                    }
                } else {
                    costText.text = string.Empty + ConfigManager.CONFIG_Equips["gacha_pack"][listTypeCube[indexCardSelected].idCube]["price"].ToInt();
                    costTypeImage.sprite = Resources.Load<Sprite>("Prefabs/GUI2/ItemIcons/" + ConfigManager.CONFIG_Equips["gacha_pack"][listTypeCube[indexCardSelected].idCube]["currencyType"].ToString());
                    buyButton.gameObject.SetActive(true);
                    openButton.gameObject.SetActive(false);
                    listTypeCube[indexCardSelected].noteObj.SetActive(false);
                }
            } else {
                buyButton.gameObject.SetActive(false);
                openButton.gameObject.SetActive(false);
                listTypeCube[indexCardSelected].noteObj.SetActive(false);
            }
        }

        // For frag_destiny packs, a negative saved balance is written back as 0 before display,
        // giving text such as "Owned: 7/10".
        if (ConfigManager.CONFIG_Equips["gacha_pack"][listTypeCube[indexCardSelected].idCube].ContainsKey("price")
            && ConfigManager.CONFIG_Equips["gacha_pack"][listTypeCube[indexCardSelected].idCube]["currencyType"].ToString() == "frag_destiny") {
            countDestinyText.gameObject.SetActive(true);
            if (ConfigManager.DATA_GAMESAVE["frag_destiny"].ToInt() < 0) {
                ConfigManager.DATA_GAMESAVE["frag_destiny"] = 0;
            }
            countDestinyText.text = "Owned: " + ConfigManager.DATA_GAMESAVE["frag_destiny"].ToInt() + "/" + ConfigManager.CONFIG_Equips["gacha_pack"][listTypeCube[indexCardSelected].idCube]["price"].ToInt();
        }
    }

    /// <summary>
    /// Packs the selected card's id, texts, price and currency for PopUpBuy. ResetAmount runs when
    /// the popup closes, so the count and buttons reflect a purchase.
    /// </summary>
    public void OpenPopUpBuy() {
        JsonData curData = new JsonData();

        curData["id"] = listTypeCube[indexCardSelected].idCube;
        curData["icon"] = listTypeCube[indexCardSelected].idCube;
        curData["label"] = listTypeCube[indexCardSelected].nameCube.text;
        curData["desc"] = listTypeCube[indexCardSelected].info.text;
        curData["value"] = ConfigManager.CONFIG_Equips["gacha_pack"][listTypeCube[indexCardSelected].idCube]["price"].ToInt();
        curData["currencyType"] = ConfigManager.CONFIG_Equips["gacha_pack"][listTypeCube[indexCardSelected].idCube]["currencyType"].ToString();

        PopUpBuy.instance.Show(curData, false);
        PopUpBuy.instance.callback_onClose = ResetAmount;
    }

    /// <summary>
    /// Rolls the reward here and hands the cube id and rolled index to FormCubeSpin through its
    /// static fields. No cube is spent in this method.
    /// </summary>
    public void OpenFormCubeSpin() {
        FormCubeSpin.idCube = listTypeCube[indexCardSelected].idCube;
        FormCubeSpin.indexReward = GetIndexReward();
        ChangeForm(FormCubeSpin.instance);
    }

    /// <summary>
    /// Starts a new tally, then runs the first step of the open-all loop.
    /// </summary>
    public void OpenAll() {
        listRewardsOpenAll = new Dictionary<string, RewardOpenAll>();
        OnClosePopUpCongrat_OpenAll();
    }

    /// <summary>
    /// One open-all step. While cubes remain, it opens one, tallies it and shows the popup with
    /// this method as its callback, so each close triggers the next step. At zero it builds the
    /// summary.
    /// </summary>
    public void OnClosePopUpCongrat_OpenAll() {
        timeClosePopUpCongratulation = 0f;
        ResetAmount();
        // Only the owned count is checked, so open-all never spends currency on a priced pack.
        if (ConfigManager.DATA_GAMESAVE["gacha"][listTypeCube[indexCardSelected].idCube].ToInt() > 0) {
            int indexReward = GetIndexReward();
            // The count is above zero here, so SaveDataReward consumes one owned cube rather than
            // charging a price.
            JsonData curData = SaveDataReward(indexReward);
            JsonData rewardDatas = JsonMapper.ToObject("[]");
            rewardDatas.Add(curData);

            // Pack rewards are tallied by currency type when CONFIG_GachaComponent knows the id,
            // so different packs of the same currency merge. Other rewards use their own id.
            string key = curData["icon"].ToString();
            if (curData["type"].ToString() == "gacha_pack") {
                if (ConfigManager.CONFIG_GachaComponent.ContainsKey(curData["icon"].ToString())) {
                    key = ConfigManager.CONFIG_GachaComponent[curData["icon"].ToString()]["type"].ToString();
                } else {
                    key = curData["icon"].ToString();
                }
            }
            // The first pull of a key seeds amount 1 and its exp and money values. Repeats add 1
            // to amount, plus exp for characters or money for gacha_pack and fragExp.
            if (!listRewardsOpenAll.ContainsKey(key)) {
                RewardOpenAll rewardOpen = new RewardOpenAll {
                    amount = 1,
                    type = curData["type"].ToString(),
                    expDuplicated = curData["expDuplicated"].ToInt(),
                    amountMoney = curData["amountMoney"].ToInt(),
                };
                listRewardsOpenAll.Add(key, rewardOpen);
            } else {
                listRewardsOpenAll[key].amount++;
                if (listRewardsOpenAll[key].type == "character") {
                    listRewardsOpenAll[key].expDuplicated += curData["expDuplicated"].ToInt();
                } else if (listRewardsOpenAll[key].type == "gacha_pack" || listRewardsOpenAll[key].type == "fragExp") {
                    listRewardsOpenAll[key].amountMoney += curData["amountMoney"].ToInt();
                }
            }
            PopUpCongratulation.instance.Show(rewardDatas, false, OnClosePopUpCongrat_OpenAll);
        } else {
            // Summary: one factory element per tally key.
            popupSummaryOpenAll.SetActive(true);
            factoryRewardSummaryOpenAll.CreateObj(listRewardsOpenAll.Count);

            // Groups 0 to 4 are character, fragExp, potion, gacha_pack and everything else. All
            // are hidden first, and only groups that receive an entry are shown again.
            for (int i = 0; i < typeSummaryOpenAll.Length; i++) {
                typeSummaryOpenAll[i].SetActive(false);
                titleSummaryOpenAll[i].SetActive(false);
            }
            int indexListReward = 0;
            // Factory element n is paired with the nth dictionary entry and reparented into its
            // group.
            foreach (KeyValuePair<string, RewardOpenAll> dataReward in listRewardsOpenAll) {
                ListItemIcon _summaryRewardOpenAll = factoryRewardSummaryOpenAll.listComponents[indexListReward].GetComponent<ListItemIcon>();
                _summaryRewardOpenAll.imgIcon.SetAlpha(1f);
                // Without a matching entry in itemIcons, the element keeps whatever sprite it
                // already had.
                if (ConfigManager.instance.itemIcons.ContainsKey(dataReward.Key)) {
                    _summaryRewardOpenAll.imgIcon.sprite = ConfigManager.instance.itemIcons[dataReward.Key];
                }
                _summaryRewardOpenAll.duplicatedObj.SetActive(false);
                switch (dataReward.Value.type) {
                    case "character":
                        typeSummaryOpenAll[0].SetActive(true);
                        titleSummaryOpenAll[0].SetActive(true);
                        _summaryRewardOpenAll.transform.SetParent(typeSummaryOpenAll[0].transform);
                        _summaryRewardOpenAll.txtValue.text = "x" + dataReward.Value.amount;
                        // A character pulled as a duplicate is faded and shows the total extra exp
                        // it gave.
                        if (dataReward.Value.expDuplicated > 0) {
                            _summaryRewardOpenAll.imgIcon.SetAlpha(0.5f);
                            _summaryRewardOpenAll.duplicatedObj.SetActive(true);
                            _summaryRewardOpenAll.txtExp.text = "+" + dataReward.Value.expDuplicated;
                        }
                        break;
                    // fragExp shows summed amountMoney, which each pull sets to 1, so it equals
                    // the pull count.
                    case "fragExp":
                        typeSummaryOpenAll[1].SetActive(true);
                        titleSummaryOpenAll[1].SetActive(true);
                        _summaryRewardOpenAll.transform.SetParent(typeSummaryOpenAll[1].transform);
                        _summaryRewardOpenAll.txtValue.text = "x" + dataReward.Value.amountMoney;
                        break;
                    case "potion":
                        typeSummaryOpenAll[2].SetActive(true);
                        titleSummaryOpenAll[2].SetActive(true);
                        _summaryRewardOpenAll.transform.SetParent(typeSummaryOpenAll[2].transform);
                        _summaryRewardOpenAll.txtValue.text = "x" + dataReward.Value.amount;
                        break;
                    // Shows the summed currency amount, not the number of pulls.
                    case "gacha_pack":
                        typeSummaryOpenAll[3].SetActive(true);
                        titleSummaryOpenAll[3].SetActive(true);
                        _summaryRewardOpenAll.transform.SetParent(typeSummaryOpenAll[3].transform);
                        _summaryRewardOpenAll.txtValue.text = "x" + dataReward.Value.amountMoney;
                        break;
                    default:
                        typeSummaryOpenAll[4].SetActive(true);
                        titleSummaryOpenAll[4].SetActive(true);
                        _summaryRewardOpenAll.transform.SetParent(typeSummaryOpenAll[4].transform);
                        _summaryRewardOpenAll.txtValue.text = "x" + dataReward.Value.amount;
                        break;
                }
                indexListReward++;
            }
        }
    }

    /// <summary>
    /// Builds cumulative weight ranges over every entry of the selected pack and returns the index
    /// whose range holds a random roll. For example, weights 50, 30 and 20 give ranges 1–50, 51–80
    /// and 81–100, and a roll of 63 returns 1.
    /// </summary>
    public int GetIndexReward() {
        int sumWeight = 0;
        cubeComponentInfoList = new List<CubeComponentInfo>();

        // Heroes from listHerosRareUp already unlocked in the save. Only the platinum weighting
        // uses this list.
        IList<string> unlockedHeroList = new List<string>();
        for (int i = 0; i < GUIManager2.listHerosRareUp.Count; i++) {
            if (ConfigManager.DATA_GAMESAVE["bosses"][GUIManager2.listHerosRareUp[i]]["unlocked"].ToBool()) {
                unlockedHeroList.Add(GUIManager2.listHerosRareUp[i]);
            }
        }

        // The outer loop walks component groups, whose key is the reward type. The inner loop
        // walks entries, whose key is the id and whose value is the weight.
        for (int a = 0; a < ConfigManager.CONFIG_Equips["gacha_pack"][listTypeCube[indexCardSelected].idCube]["component"].Count; a++) {
            for (int i = 0; i < ConfigManager.CONFIG_Equips["gacha_pack"][listTypeCube[indexCardSelected].idCube]["component"][a].Count; i++) {
                CubeComponentInfo cubeComponentInfo = new CubeComponentInfo();
                cubeComponentInfo.key = ConfigManager.CONFIG_Equips["gacha_pack"][listTypeCube[indexCardSelected].idCube]["component"][a].GetKeyByIndex(i);
                cubeComponentInfo.type = ConfigManager.CONFIG_Equips["gacha_pack"][listTypeCube[indexCardSelected].idCube]["component"].GetKeyByIndex(a);
                // Sets the display name per type. An unknown type logs an error and leaves the
                // name unset, but the entry is still weighted.
                switch (cubeComponentInfo.type) {
                    case "potion":
                        cubeComponentInfo.nameDisplay = ConfigManager.mergedInventoryConfig[cubeComponentInfo.key]["name"].ToString();
                        break;
                    case "gacha_pack":
                        cubeComponentInfo.nameDisplay = "x" + ConfigManager.CONFIG_GachaComponent[cubeComponentInfo.key]["amount"].ToString();
                        break;
                    case "character":
                        cubeComponentInfo.nameDisplay = ConfigManager.CONFIG_CHARACTERS[cubeComponentInfo.key]["name"].ToString();
                        break;
                    case "fragExp":
                        cubeComponentInfo.nameDisplay = ConfigManager.CONFIG_Equips["fragExp"][cubeComponentInfo.key]["name"].ToString();
                        break;
                    case "heroFrag":
                        cubeComponentInfo.nameDisplay = ConfigManager.CONFIG_Equips["heroFrag"][cubeComponentInfo.key]["name"].ToString();
                        break;

                    default:
                        Debug.LogError("Error: FormCubeSpin thành phần mới?" + cubeComponentInfo.type);
                        break;
                }
                cubeComponentInfo.weight = ConfigManager.CONFIG_Equips["gacha_pack"][listTypeCube[indexCardSelected].idCube]["component"][a][i].ToInt();
                // The range starts one past the running total. An entry that adds no weight ends
                // with endWeight below startWeight, so no roll can match it.
                cubeComponentInfo.startWeight = sumWeight + 1;
                // In the tutorial pack, the hero in the first team slot adds no weight, so it
                // cannot be rolled.
                if (listTypeCube[indexCardSelected].idCube == "gacha_tutorial" && ConfigManager.DATA_GAMESAVE["teamHeroes"][0].ToString() == cubeComponentInfo.key) {
                } else
                if (listTypeCube[indexCardSelected].idCube == "gacha_platinum") {
                    // In the platinum pack, an unlocked hero adds no weight while fewer than 3 are
                    // unlocked. With 3 or more, its weight is scaled by heroDupRate: weight 30 at
                    // rate 0.5 adds 15.
                    if (unlockedHeroList.Count < 3 && unlockedHeroList.Contains(cubeComponentInfo.key)) {
                    } else if (unlockedHeroList.Count >= 3 && unlockedHeroList.Contains(cubeComponentInfo.key)) {
                        sumWeight += Mathf.RoundToInt(cubeComponentInfo.weight * ConfigManager.CONFIG_Game["heroDupRate"].ToFloat());
                    } else {
                        sumWeight += cubeComponentInfo.weight;
                    }
                } else {
                    sumWeight += cubeComponentInfo.weight;
                }
                cubeComponentInfo.endWeight = sumWeight;
                cubeComponentInfoList.Add(cubeComponentInfo);
            }

        }
        // Unity's integer Range excludes the maximum, so the roll lies in 1..sumWeight.
        int processNumber = UnityEngine.Random.Range(1, sumWeight + 1);
        for (int i = 0; i < cubeComponentInfoList.Count; i++) {
            if (cubeComponentInfoList[i].startWeight <= processNumber && processNumber <= cubeComponentInfoList[i].endWeight) {
                return i;
            }
        }
        // Reached when no range holds the roll, for example when every weight is zero.
        return 0;
    }

    /// <summary>
    /// Precondition: cubeComponentInfoList was built by GetIndexReward for the current selection.
    /// Spends one owned cube, or the pack's price if none are owned, grants the reward and returns
    /// its description for the popup and the tally.
    /// </summary>
    public JsonData SaveDataReward(int indexReward) {
        if (ConfigManager.DATA_GAMESAVE["gacha"][listTypeCube[indexCardSelected].idCube].ToInt() > 0) {
            ConfigManager.DATA_GAMESAVE["gacha"][listTypeCube[indexCardSelected].idCube] = ConfigManager.DATA_GAMESAVE["gacha"][listTypeCube[indexCardSelected].idCube].ToInt() - 1;
        } else {
            if (ConfigManager.CONFIG_Equips["gacha_pack"][listTypeCube[indexCardSelected].idCube].ContainsKey("currencyType")) {
                string curType = ConfigManager.CONFIG_Equips["gacha_pack"][listTypeCube[indexCardSelected].idCube]["currencyType"].ToString();
                int curValue = ConfigManager.CONFIG_Equips["gacha_pack"][listTypeCube[indexCardSelected].idCube]["price"].ToInt();
                // The currencyType string must name a CurrencyType member, or Enum.Parse throws
                // before anything is charged.
                ConfigManager.AddCurrency((CurrencyType) Enum.Parse(typeof(CurrencyType), curType), -curValue, true, ItemSource.Cube);
                TopBar.instance.RefreshResource();
            } else {
                Debug.LogError("FormCubeSpin: Lỗi số lượng Cube");
            }
        }

        // Fields read by PopUpCongratulation and the open-all tally. expDuplicated and amountMoney
        // default to 0.
        JsonData curData = new JsonData();
        curData["icon"] = cubeComponentInfoList[indexReward].key;
        curData["value"] = cubeComponentInfoList[indexReward].nameDisplay;
        curData["type"] = cubeComponentInfoList[indexReward].type;
        curData["expDuplicated"] = 0;
        curData["amountMoney"] = 0;
        // The list entry is shared, so the exp field is cleared for each pull and no earlier value
        // carries over.
        cubeComponentInfoList[indexReward].expDuplicated = 0;
        switch (cubeComponentInfoList[indexReward].type) {
            case "potion":
                ConfigManager.AddItemToInventory(cubeComponentInfoList[indexReward].key, 1, null, true, ItemSource.Cube);
                break;
            case "gacha_pack":
                // A pack reward grants the configured amount of the configured currency and
                // records it as amountMoney.
                string currencyType = ConfigManager.CONFIG_GachaComponent[cubeComponentInfoList[indexReward].key]["type"].ToString();
                int amountCube = ConfigManager.CONFIG_GachaComponent[cubeComponentInfoList[indexReward].key]["amount"].ToInt();
                ConfigManager.AddCurrency((CurrencyType) Enum.Parse(typeof(CurrencyType), currencyType), amountCube, true, ItemSource.Cube);
                curData["amountMoney"] = amountCube;
                TopBar.instance.RefreshResource();
                break;
            case "character":
                // A newly unlocked hero needs nothing more. A duplicate is turned into exp, or
                // into reputation when the hero is maxed.
                bool isUnlockNewHero = ConfigManager.UnlockHero(cubeComponentInfoList[indexReward].key);
                if (!isUnlockNewHero) {
                    // A hero already at the expLevels[5] threshold gets 5000 rep instead. It is
                    // reported as a gacha_pack reward with icon "rep", so the tally and summary
                    // count it as currency.
                    if (ConfigManager.DATA_GAMESAVE["bosses"][cubeComponentInfoList[indexReward].key]["exp"].ToFloat() >= ConfigManager.CONFIG_Game["expLevels"][5].ToFloat()) {
                        ConfigManager.AddCurrency(CurrencyType.rep, 5000, true, ItemSource.CubeHeroMax);
                        curData["icon"] = "rep";
                        curData["type"] = "gacha_pack";
                        curData["value"] = "x5000";
                        curData["amountMoney"] = 5000;
                        TopBar.instance.RefreshResource();
                    } else {
                        // The duplicate exp is a share of the next level's threshold that shrinks
                        // with level. For example, level 2 with expLevels[3] = 1000 gives 200.
                        switch (ConfigManager.GetHeroLevel(cubeComponentInfoList[indexReward].key)) {
                            case 0:
                                curData["expDuplicated"] = cubeComponentInfoList[indexReward].expDuplicated = Mathf.RoundToInt(ConfigManager.CONFIG_Game["expLevels"][1].ToInt() * 0.3f);
                                break;
                            case 1:
                                curData["expDuplicated"] = cubeComponentInfoList[indexReward].expDuplicated = Mathf.RoundToInt(ConfigManager.CONFIG_Game["expLevels"][2].ToInt() * 0.25f);
                                break;
                            case 2:
                                curData["expDuplicated"] = cubeComponentInfoList[indexReward].expDuplicated = Mathf.RoundToInt(ConfigManager.CONFIG_Game["expLevels"][3].ToInt() * 0.2f);
                                break;
                            case 3:
                                curData["expDuplicated"] = cubeComponentInfoList[indexReward].expDuplicated = Mathf.RoundToInt(ConfigManager.CONFIG_Game["expLevels"][4].ToInt() * 0.15f);
                                break;
                            case 4:
                                curData["expDuplicated"] = cubeComponentInfoList[indexReward].expDuplicated = Mathf.RoundToInt(ConfigManager.CONFIG_Game["expLevels"][5].ToInt() * 0.15f);
                                break;
                            default:
                                ConfigManager.AddCurrency(CurrencyType.rep, 5000, true, ItemSource.CubeHeroMax);
                                curData["icon"] = "rep";
                                curData["type"] = "gacha_pack";
                                curData["value"] = "x5000";
                                curData["amountMoney"] = 5000;
                                TopBar.instance.RefreshResource();
                                break;
                        }
                        // The exp is added to the hero's saved exp. The default branch leaves
                        // expDuplicated at 0, so in that case exp is unchanged.
                        curData["duplicated"] = curData["expDuplicated"].ToInt();
                        ConfigManager.DATA_GAMESAVE["bosses"][cubeComponentInfoList[indexReward].key]["exp"] = ConfigManager.DATA_GAMESAVE["bosses"][cubeComponentInfoList[indexReward].key]["exp"].ToFloat() + curData["expDuplicated"].ToInt();
                    }
                }
                break;
            // fragExp and heroFrag each add one inventory item and set amountMoney to 1, so
            // summary totals equal pull counts.
            case "fragExp":
                curData["amountMoney"] = 1;
                ConfigManager.AddItemToInventory(cubeComponentInfoList[indexReward].key, 1, null, true, ItemSource.UseExpFrag);
                break;
            case "heroFrag":
                curData["amountMoney"] = 1;
                ConfigManager.AddItemToInventory(cubeComponentInfoList[indexReward].key, 1, null, true, ItemSource.UseExpFrag);
                break;
            default:
                Debug.LogError("Error: FormCube thành phần mới?" + cubeComponentInfoList[indexReward].type);
                break;
        }
        return curData;
    }
    #endregion LifeCycle

    /// <summary>
    /// Clears the static reward table and the tally. A null tally also stops the popup auto-close
    /// in Update.
    /// </summary>
    public void ClosePopupSummaryOpenAll() {
        cubeComponentInfoList = null;
        listRewardsOpenAll = null;
        popupSummaryOpenAll.SetActive(false);
    }
}
