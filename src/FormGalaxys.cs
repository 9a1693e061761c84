/*
 * Drives the galaxy screen: a star-map tab, a planet tab for the selected star, and the way into
 * the landing form. On enable, RefreshCalculatorStar_Planet rebuilds each Star entry and the
 * progress counters from the galaxy config and the save data. The saved current star and planet
 * then choose the selection and which tab to show. ClickToStar and ClickToPlanet update the
 * highlight, texts and button state; once isFirstOpen is true, clicking the already selected item
 * calls buttonNext. buttonNext zooms from the star map into the planet tab, or opens the landing
 * question when already on it, and OpenFormLanding zooms into the planet and hands the chosen star
 * and planet to FormLanding.
 */
using System.Collections;
using System.Collections.Generic;
using EvneLin;
using UnityEngine;
using UnityEngine.UI;

public class FormGalaxys : FormBase2
{
    private static FormGalaxys _instance;

    [Header("CHUYEN DOI ANH")]
    public ScrollRect srPlanetSystem;
    public RectTransform starSystem;          //Chuyển vị để di chuyển
    public RectTransform planetSystem;          //Chuyển vị để di chuyển
    public TweenAlpha twn_aStar;
    public TweenAlpha twn_aPlanet;
    public TweenAlpha twn_bgPlanet;

    [Header("BIEN CẦN LƯU THÔNG TIN")]
    public int idStarLanding;             //id System đang đứng trên đó
    public int idStarSelect;             //id System đang chọn
    public int idPlanetSelect;            //id Planet đc chọn
    public int idPlanetLanding;          //id Planet đang đứng trên đó
    /// <summary>
    /// Set by RefreshCalculatorStar_Planet to the lowest-index star that is unlocked but not
    /// completed; it keeps its previous value when no star qualifies.
    /// </summary>
    [HideInInspector] public int idStarOpenLast;        //id system mở cuối cùng

    [Header("HIEN THI TIEN DO")]
    public int starCompleted;
    public int starTotal;
    public int planetCompleted;
    public int planetTotal;

    [Header("__________")]
    public Text goldText;
    public Text diamondText;

    [Header("********")]
    public Text nameStar;
    public Text completedStar;
    public Text inforStar;

    [Header("*SYSTEMPLAN")]
    public Text namePlanet;
    public Text completedPlanet;
    public Text infoPlanet;
    public Text goldRewardPlanetText;
    public Text cubeRewardPlanetText;
    public Text starCompletedText;
    public Text planetCompletedText;
    public Text levelEmblemRewardText;
    public Image emblemRewardObj;
    public Image emblemRewardImage;
    public Image starCompletedImage;
    public Image planetCompletedImage;
    public Button button;
    public GameObject effectSelectedStar;
    public GameObject effectSelectedPlanet;
    public GameObject effectLandingStar;
    public GameObject effectLandingPlanet;

    public TweenScale twnScale_EffectSelectedStar;
    public TweenAlpha twnAlpha_EffectSelectedStar;

    public TweenScale twnScale_EffectSelectedPlanet;
    public TweenAlpha twnAlpha_EffectSelectedPlanet;
    public Star[] starObj;
    public Planet[] planetObj;

    public Image iconRaySun;
    public Image iconRaySun2;
    /// <summary>
    /// While false, ClickToStar and ClickToPlanet only update the display. While true, clicking the
    /// item that is already selected advances through buttonNext. OnEnable and buttonNext clear it
    /// around their own selection calls.
    /// </summary>
    [HideInInspector]
    public bool isFirstOpen;

    /// <summary>
    /// Takes the first match from Utils.FindSceneObjectsOfTypeAll and caches it, so later calls
    /// return the cached form until it becomes null.
    /// </summary>
    public static FormGalaxys instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = Utils.FindSceneObjectsOfTypeAll<FormGalaxys>()[0];
            }
            return _instance;
        }
    }

    public void OnEnable()
    {
        // Cleared first so the ClickToStar calls below only select and never trigger buttonNext
        // during setup.
        isFirstOpen = false;
        AnalyticManager.SetScreen(ScreenName.Galaxy);
        RefreshCalculatorStar_Planet();

        //Show Start Completed
        starCompletedText.text = string.Format("Star :                         {0}/{1}", starCompleted, starTotal);
        planetCompletedText.text = string.Format("Planets :                {0}/{1}", planetCompleted, planetTotal);
        // Each fill bar shows the completed fraction, e.g. 3 of 12 planets gives 0.25.
        starCompletedImage.fillAmount = (float)starCompleted / (float)starTotal;
        planetCompletedImage.fillAmount = (float)planetCompleted / (float)planetTotal;

        goldText.text = Mathf.RoundToInt(ConfigManager.GetDailyGold()) + "";
        diamondText.text = Mathf.RoundToInt(ConfigManager.GetDailyDiamond()) + "";

        // A non-empty saved planet means the player has landed. The saved star name is matched
        // against the starObj names, which the refresh above set from the config type, to get both
        // the landing star and the selected star.
        if (ConfigManager.DATA_GAMESAVE["currentPlanet"].ToString() != "")
        {
            for (int i = 0; i < starObj.Length; i++)
            {
                if (starObj[i].name == ConfigManager.DATA_GAMESAVE["currentStarSystem"].ToString())
                {
                    idStarLanding = idStarSelect = starObj[i].id;
                }
            }

            // Planet names for the landing star are copied from the config keys by index, bounded
            // by both the slot count and the config count. The slot whose name matches the saved
            // planet gives idPlanetLanding.
            for (int i = 0; i < planetObj.Length && i < ConfigManager.CONFIG_GALAXY[idStarLanding]["planets"].Count; i++)
            {
                planetObj[i].namePlanet = ConfigManager.CONFIG_GALAXY[idStarLanding]["planets"].GetKeyByIndex(i);

                if (planetObj[i].namePlanet == ConfigManager.DATA_GAMESAVE["currentPlanet"].ToString())
                {
                    idPlanetLanding = planetObj[i].id;
                }
            }

            effectLandingStar.gameObject.SetActive(true);
            // starObj can be indexed by id here because the refresh gave each entry its own index
            // as its id.
            effectLandingStar.transform.position = starObj[idStarLanding].transform.position;
            ClickToStar(starObj[idStarSelect]);
        }
        else
        {
            // When no planet has been landed on: with only a saved star, that star is selected but
            // not marked as landed; with nothing saved, all four ids are reset to -1 and the last
            // open star is selected.
            if (ConfigManager.DATA_GAMESAVE["currentStarSystem"].ToString() != "")
            {
                for (int i = 0; i < starObj.Length; i++)
                {
                    if (starObj[i].name == ConfigManager.DATA_GAMESAVE["currentStarSystem"].ToString())
                    {
                        idStarSelect = starObj[i].id;
                    }
                }
                idStarLanding = -1;
                ClickToStar(starObj[idStarSelect]);
                // Outside the planet tab, the selection moves on from the saved star to
                // idStarOpenLast.
                if (tabOpen != 2)
                {
                    idStarSelect = idStarOpenLast;
                    ClickToStar(starObj[idStarOpenLast]);
                }
            }
            else
            {
                idStarLanding = idPlanetLanding = idStarSelect = idPlanetSelect = -1;
                ClickToStar(starObj[idStarOpenLast]);
            }

            effectLandingStar.gameObject.SetActive(false);
            effectLandingPlanet.gameObject.SetActive(false);
        }
        // A tabOpen value of 2 means the planet tab, which OpenTabStar rebuilds. Otherwise the
        // star map is shown with idStarOpenLast selected.
        if (tabOpen == 2)
        {
            OpenTabStar();
            tabObject[0].SetActive(false);
            tabObject[1].SetActive(true);
        }
        else
        {
            tabObject[0].SetActive(true);
            tabObject[1].SetActive(false);
            idStarSelect = idStarOpenLast;
            ClickToStar(starObj[idStarOpenLast]);
        }
        // Set only after all selection calls, so from here on a repeat click on the selected star
        // or planet advances.
        isFirstOpen = true;
        TutorialManagerGUI.OnFinishAction(TutorialActionGUI.OpenGalaxyScreen);
    }

    /// <summary>
    /// On the planet tab this confirms landing. On the star tab it switches to the planet tab, with
    /// a zoom animation unless skipZoom is true.
    /// </summary>
    public void buttonNext(bool skipZoom = false)
    {
        if (tabOpen == 2)
        {
            // A planet whose config has an empty boss entry cannot be landed on. Checking that
            // both ids are non-negative keeps -1 from indexing the config.
            if (idStarSelect >= 0 && idPlanetSelect >= 0
                && string.IsNullOrEmpty(ConfigManager.CONFIG_GALAXY[idStarSelect]["planets"][idPlanetSelect]["boss"].ToString()))
            {
                PopUpWarning.instance.Show("UNEXPLORED",
                    "This planet is not yet explored.\nPlease wait for the next update.");
                return;
            }

            OpenPopupQuestionLanding();
        }
        else
        {
            // Setting tabOpen first makes the next buttonNext call, such as the one from
            // DelayTimeButtonNext, take the landing branch.
            tabOpen = 2;
            if (!skipZoom)
            {
                // Input is blocked for 0.5 s while the tweens below play.
                GUIManager2.instance.BlockInputFor(0.5f);
                starSystem.GetComponent<TweenPosition>().from = Vector3.zero;
                // The star map moves from the origin in the direction opposite the selected star,
                // by 11 times its position, while its scale tween plays with the settings it
                // already has.
                starSystem.GetComponent<TweenPosition>().to = -11f * starObj[idStarSelect].transform.position;
                starSystem.GetComponent<TweenPosition>().PlayFromStart();
                starSystem.GetComponent<TweenScale>().PlayFromStart();

                // The planet view starts at the selected star's position at half size, then grows
                // to full size at the origin while fading in.
                srPlanetSystem.GetComponent<TweenPosition>().from = starObj[idStarSelect].transform.position;
                srPlanetSystem.GetComponent<TweenPosition>().to = Vector3.zero;
                srPlanetSystem.GetComponent<TweenPosition>().PlayFromStart();
                srPlanetSystem.GetComponent<TweenAlpha>().PlayFromStart();
                srPlanetSystem.GetComponent<TweenScale>().from = 0.5f * Vector3.one;
                srPlanetSystem.GetComponent<TweenScale>().to = Vector3.one;
                srPlanetSystem.GetComponent<TweenScale>().PlayFromStart();

                twn_bgPlanet.PlayFromStart();
            }
            // Cleared around OpenTabStar so its ClickToPlanet call only selects the default planet
            // and does not open the landing question.
            isFirstOpen = false;
            tabObject[1].SetActive(true);
            OpenTabStar();
            isFirstOpen = true;
        }
    }

    public void OpenTabStar()
    {
        AnalyticManager.SetScreen(ScreenName.Galaxy_System);
        TutorialManagerGUI.OnFinishAction(TutorialActionGUI.EnterFirstStarSystem);
        TutorialManagerGUI.OnFinishAction(TutorialActionGUI.EnterSecondStarSystem);
        // The top bar's back tab is 1 once the PYRO star is unlocked in the save, otherwise 0.
        TopBar.backTab = (ConfigManager.DATA_GAMESAVE["galaxy"]["PYRO"]["isUnlocked"].ToBool() ? 1 : 0);
        iconRaySun.color = iconRaySun2.color = Color.yellow;
        // Entering a star's tab always marks that star's last planet, in config order, as unlocked
        // in the save.
        ConfigManager.DATA_GAMESAVE["galaxy"][idStarSelect]["planets"][ConfigManager.CONFIG_GALAXY[idStarSelect]["planets"].Count - 1]["isUnlocked"] = true;
        // Starts at 0 and is overwritten by each unlocked, unconquered planet, so it ends at the
        // highest such index. For example, if planets 1 and 2 are unlocked and unconquered and
        // planet 3 is conquered, it ends at 2.
        idPlanetSelect = 0;
        for (int i = 0; i < planetObj.Length; i++)
        {
            if (i < ConfigManager.CONFIG_GALAXY[idStarSelect]["planets"].Count)
            {
                planetObj[i].id = i;
                planetObj[i].imageCirclePath.SetActive(true);
                planetObj[i].gameObject.SetActive(true);
                planetObj[i].positionStatic.SetActive(true);
                planetObj[i].namePlanet = ConfigManager.CONFIG_GALAXY[idStarSelect]["planets"].GetKeyByIndex(i);

                // Index 0 is the star's boss planet. It gets the boss icon, a wider name offset,
                // and the "BOSS" label while it is available.
                if (i == 0) /// BOSS
                {
                    planetObj[i].imgBoss.gameObject.SetActive(true);
                    planetObj[i].txtNamePlanet.GetComponent<ContentSizeFitterHelper>().parentSizeOffset = new Vector2(80, 0);
                }
                else
                {
                    planetObj[i].imgBoss.gameObject.SetActive(false);
                    planetObj[i].txtNamePlanet.GetComponent<ContentSizeFitterHelper>().parentSizeOffset = new Vector2(50, 0);
                }

                // Locked and conquered planets hide the boss icon and the name and use the 75
                // offset, overriding the values set just above.
                if (ConfigManager.DATA_GAMESAVE["galaxy"][idStarSelect]["planets"][i]["isUnlocked"].ToBool() == false)
                {
                    planetObj[i].imgBase.SetAlpha(0.15f);
                    planetObj[i].imgStatus.color = new Color(1, 0.435f, 0.435f, 1f);
                    planetObj[i].imgBoss.gameObject.SetActive(false);
                    planetObj[i].imgCompleted.gameObject.SetActive(false);
                    planetObj[i].imgLock.gameObject.SetActive(true);
                    planetObj[i].txtNamePlanet.text = "";
                    planetObj[i].txtNamePlanet.GetComponent<ContentSizeFitterHelper>().parentSizeOffset = new Vector2(75, 0);
                }
                else if (ConfigManager.DATA_GAMESAVE["galaxy"][idStarSelect]["planets"][i]["isConquered"].ToBool() == true)
                {
                    planetObj[i].imgBase.SetAlpha(0.08f);
                    planetObj[i].imgStatus.color = new Color(0.3725f, 0.9058f, 0.247f, 0.5f);
                    planetObj[i].imgBoss.gameObject.SetActive(false);
                    planetObj[i].imgCompleted.gameObject.SetActive(true);
                    planetObj[i].imgLock.gameObject.SetActive(false);
                    planetObj[i].txtNamePlanet.text = "";
                    planetObj[i].txtNamePlanet.GetComponent<ContentSizeFitterHelper>().parentSizeOffset = new Vector2(75, 0);
                }
                else
                {
                    planetObj[i].imgBase.SetAlpha(0.15f);
                    planetObj[i].imgStatus.color = new Color(0.427f, 0.8196f, 1, 1f);
                    planetObj[i].imgCompleted.gameObject.SetActive(false);
                    planetObj[i].imgLock.gameObject.SetActive(false);
                    planetObj[i].txtNamePlanet.SetAlpha(1);
                    if (i == 0)
                    {
                        planetObj[i].txtNamePlanet.text = "BOSS";
                    }
                    else
                    {
                        planetObj[i].txtNamePlanet.text = ConfigManager.CONFIG_GALAXY[idStarSelect]["planets"].GetKeyByIndex(i);
                    }

                    idPlanetSelect = i;
                }

                // Recalculates the name box now that its text and offset have changed.
                planetObj[i].txtNamePlanet.GetComponent<ContentSizeFitterHelper>().ResetCaculator();

                // The icon sprite is loaded from Resources using the planet's config type.
                planetObj[i].icon.sprite = Resources.Load<Sprite>("Prefabs/GUI/Galaxy/PlanetIcons/" + ConfigManager.CONFIG_GALAXY[idStarSelect]["planets"][i]["type"].ToString());
            }
            else
            {
                // Slots beyond the star's planet count are hidden along with their path and
                // anchor.
                planetObj[i].imageCirclePath.SetActive(false);
                planetObj[i].gameObject.SetActive(false);
                planetObj[i].positionStatic.SetActive(false);
            }
        }

        if (idPlanetSelect == -1)
        {
            idPlanetSelect = 0;
        }
        // Both callers in this class have isFirstOpen false at this point, so this selection does
        // not advance to landing.
        ClickToPlanet(planetObj[idPlanetSelect]);
        // Centres the scroll view on both axes.
        srPlanetSystem.horizontalNormalizedPosition = 0.5f;
        srPlanetSystem.verticalNormalizedPosition = 0.5f;
    }

    public void ClickToStar(Star starSelected)
    {
        // Ids outside the starObj range are ignored.
        if (starObj.Length > starSelected.id && starSelected.id >= 0)
        {
            // Selecting the second star finishes a tutorial step.
            if (starSelected.id == 1)
            {
                TutorialManagerGUI.OnFinishAction(TutorialActionGUI.SelectSecondStarSystem);
            }
            effectSelectedStar.transform.position = starObj[starSelected.id].transform.position;
            twnScale_EffectSelectedStar.PlayFromStart();
            twnAlpha_EffectSelectedStar.PlayFromStart();

            nameStar.text = starObj[starSelected.id].name;
            inforStar.text = starObj[starSelected.id].info;
            if (starObj[starSelected.id].isOpen)
            {
                button.interactable = true;
                // After setup, a repeat click on the selected open star enters its planet tab.
                if ((starSelected.id == idStarSelect) && isFirstOpen)
                {
                    buttonNext();
                }
                completedStar.text = "";
            }
            else
            {
                button.interactable = false;
                completedStar.text = "(Locked)";
            }

            // The completed status is written last, so it replaces both the empty text and
            // "(Locked)".
            if (starObj[starSelected.id].isCompleted)
            {
                completedStar.text = "(Completed)";
            }

            // Stored only after the comparison above, which needs the previous selection.
            idStarSelect = starSelected.id;
        }
    }

    public void ClickToPlanet(Planet planetSelected)
    {
        if (planetObj.Length > planetSelected.id && planetSelected.id >= 0)
        {
            // The selection effect is reparented to the planet's anchor and zeroed, so it sits on
            // that planet.
            effectSelectedPlanet.transform.SetParent(planetObj[planetSelected.id].positionStatic.transform);
            effectSelectedPlanet.transform.localPosition = new Vector3(0, 0, 0);
            twnScale_EffectSelectedPlanet.PlayFromStart();
            twnAlpha_EffectSelectedPlanet.PlayFromStart();

            if (planetSelected.id == 0)
            {
                namePlanet.text = "STAR BOSS";
            }
            else
            {
                namePlanet.text = planetObj[planetSelected.id].namePlanet;
            }

            // The status text is overwritten in order, so the last matching case wins: Locked,
            // then Defeated Boss, then Completed, or Weakened for the boss planet.
            completedPlanet.text = "";
            if (!ConfigManager.DATA_GAMESAVE["galaxy"][idStarSelect]["planets"][planetSelected.id]["isUnlocked"].ToBool())
                completedPlanet.text = "(Locked)";

            if (ConfigManager.DATA_GAMESAVE["galaxy"][idStarSelect]["planets"][planetSelected.id].ContainsKey("bossKills")
                && ConfigManager.DATA_GAMESAVE["galaxy"][idStarSelect]["planets"][planetSelected.id]["bossKills"].ToInt() > 0)
            {
                completedPlanet.text = "(Defeaded Boss)";
            }

            if (ConfigManager.DATA_GAMESAVE["galaxy"][idStarSelect]["planets"][planetSelected.id].ContainsKey("isConquered") 
                && ConfigManager.DATA_GAMESAVE["galaxy"][idStarSelect]["planets"][planetSelected.id]["isConquered"].ToBool())
            {
                completedPlanet.text = "(Completed)";
            }
            else
            {
                // The boss planet shows as weakened once the star's conquered count reaches the
                // save's planet count minus one; e.g. 5 planets with 4 conquered gives 4 >= 4.
                if (planetSelected.id == 0 && starObj[idStarSelect].planetCompletedAmount >= ConfigManager.DATA_GAMESAVE["galaxy"][idStarSelect]["planets"].Count - 1)
                {
                    completedPlanet.text = "(Weakened)";
                }
            }

            // The map prefab is loaded by star and planet index, e.g. "2_3" for star 2, planet 3.
            // Its boss gives the boss name, and its nodes that have a hero id give the enemy
            // count.
            var mapPattern = Resources.Load<GameObject>(("Prefabs/GUI/Galaxy/MapTest/" + idStarSelect + "_" + planetSelected.id)).GetComponent<PlanetMap>();
            string bossInfo = "\nBoss: " + ConfigManager.CONFIG_CHARACTERS[mapPattern.GetBoss().heroId]["name"].ToString();
            int enemies = 0;

            //Calculate Enemies Amount In Map
            for (int i = 0; i < mapPattern.nodes.Length; i++)
            {
                if (!string.IsNullOrEmpty(mapPattern.nodes[i].heroId))
                    enemies++;
            }

            // The defeated count is the size of the saved defeatedEnemies entry, or 0 when that
            // key is absent.
            if (ConfigManager.DATA_GAMESAVE["galaxy"][idStarSelect]["planets"][planetSelected.id].ContainsKey("defeatedEnemies"))
                infoPlanet.text = "Defeated: " + ConfigManager.DATA_GAMESAVE["galaxy"][idStarSelect]["planets"][planetSelected.id]["defeatedEnemies"].Count + "/" + enemies;
            else
                infoPlanet.text = "Defeated: " + "0" + "/" + enemies;

            infoPlanet.text += bossInfo;

            goldRewardPlanetText.text = "+" + ConfigManager.CONFIG_GALAXY[idStarSelect]["planets"][planetSelected.id]["dailyGold"].ToString();
            // The emblem reward is shown only when the config has a dropType, and that integer
            // picks the sprite.
            if (ConfigManager.CONFIG_GALAXY[idStarSelect]["planets"][planetSelected.id].ContainsKey("dropType"))
            {
                emblemRewardObj.gameObject.SetActive(true);
                emblemRewardImage.sprite = Resources.Load<Sprite>("Prefabs/GUI/Equip/Emblem/FormEmblem/" + ConfigManager.CONFIG_GALAXY[idStarSelect]["planets"][planetSelected.id]["dropType"].ToInt());
            }
            else
            {
                emblemRewardObj.gameObject.SetActive(false);
            }
            if (ConfigManager.DATA_GAMESAVE["galaxy"][idStarSelect]["planets"][planetSelected.id]["isUnlocked"].ToBool())
            {
                button.interactable = true;
                // A repeat click on the selected unlocked planet opens the landing question
                // through buttonNext; on a locked planet it shows a warning instead.
                if ((planetSelected.id == idPlanetSelect) && isFirstOpen)
                {
                    buttonNext();
                }
            }
            else
            {
                button.interactable = false;
                if ((planetSelected.id == idPlanetSelect) && isFirstOpen)
                    PopUpWarning.instance.Show("LOCKED", "Defeat previous planet's boss to unlock this planet.");
            }

            // Stored last, because the comparison above needs the previous selection.
            idPlanetSelect = planetSelected.id;
        }
    }

    public void RefreshCalculatorStar_Planet()
    {
        starCompleted = 0;
        starTotal = 0;
        planetCompleted = 0;
        planetTotal = 0;

        // Config pass: each star entry gets its index as id, its config type as name, and its
        // planet count, while planetTotal adds up all planets.
        starTotal = ConfigManager.CONFIG_GALAXY.Count;
        for (int i = 0; i < ConfigManager.CONFIG_GALAXY.Count; i++)
        {
            planetTotal += ConfigManager.CONFIG_GALAXY[i]["planets"].Count;
            starObj[i].id = i;
            starObj[i].name = ConfigManager.CONFIG_GALAXY[i]["type"].ToString();
            starObj[i].planetAmount = ConfigManager.CONFIG_GALAXY[i]["planets"].Count;
        }

        // The save pass runs from the last star down, so idStarOpenLast ends at the lowest-index
        // open, incomplete star. For example, with stars 1 and 2 open and incomplete, it is set to
        // 2 and then to 1.
        for (int i = ConfigManager.DATA_GAMESAVE["galaxy"].Count - 1; i >= 0; i--)
        {
            starObj[i].isOpen = ConfigManager.DATA_GAMESAVE["galaxy"][i]["isUnlocked"].ToBool();
            starObj[i].isBossKilled = ConfigManager.DATA_GAMESAVE["galaxy"][i]["finalBossKilled"].ToBool();
            starObj[i].planetCompletedAmount = 0;
            for (int j = 0; j < ConfigManager.DATA_GAMESAVE["galaxy"][i]["planets"].Count; j++)
            {
                if (ConfigManager.DATA_GAMESAVE["galaxy"][i]["planets"][j]["isConquered"].ToBool())
                {
                    starObj[i].planetCompletedAmount += 1;
                    planetCompleted += 1;
                }
                else
                {
                    // A boss planet that has boss kills but no conquered flag is marked conquered
                    // in the save and counted.
                    if (j == 0)
                    {
                        if (ConfigManager.DATA_GAMESAVE["galaxy"][i]["planets"][j]["bossKills"].ToInt() > 0)
                        {
                            ConfigManager.DATA_GAMESAVE["galaxy"][i]["planets"][j]["isConquered"] = true;
                            starObj[i].planetCompletedAmount += 1;
                            planetCompleted += 1;
                        }
                    }
                }
            }

            // A star is complete only when every planet is conquered and its final boss has been
            // killed.
            if (starObj[i].planetCompletedAmount == starObj[i].planetAmount && starObj[i].isBossKilled)
            {
                starObj[i].isCompleted = true;
                starCompleted += 1;
            }
            else
            {
                if (starObj[i].isOpen)
                    idStarOpenLast = i;
            }

            starObj[i].ShowStar();
            // The percentage uses integer arithmetic: 3 of 8 planets gives 300 / 8 = 37, shown as
            // "37%".
            starObj[i].info = "Defeated: " + (starObj[i].planetCompletedAmount * 100 / starObj[i].planetAmount) + "%" + "\nComplete: " + "Unlock hero slot" + "\n";

            if (starObj[i].isOpen)
                starObj[i].info += "\n(Complete all planets and defeat the Star Boss to complete)";
            else
                starObj[i].info += "\n(Defeat last Star Boss to unlock this one)";
        }
    }

    public void buttonAuto()
    {
        // When the planet tab is not shown, the star to use is idStarOpenLast.
        if (!tabObject[1].activeSelf)
        {
            idStarSelect = idStarOpenLast;
        }
        // Leaves idPlanetSelect on the highest-index unlocked, unconquered planet, or on its
        // previous value if none qualifies.
        for (int i = 0; i < ConfigManager.CONFIG_GALAXY[idStarSelect]["planets"].Count; i++)
        {
            if (ConfigManager.DATA_GAMESAVE["galaxy"][idStarSelect]["planets"][i]["isUnlocked"].ToBool() &&
                !ConfigManager.DATA_GAMESAVE["galaxy"][idStarSelect]["planets"][i]["isConquered"].ToBool())
            {
                idPlanetSelect = i;
            }
        }

        // From the star map, the first buttonNext zooms into the planet tab and the delayed call
        // then opens the landing question. On the planet tab, one call is enough.
        if (!tabObject[1].activeSelf)
        {
            buttonNext();
            StartCoroutine(DelayTimeButtonNext());
        }
        else
        {
            buttonNext();
        }
    }

    IEnumerator DelayTimeButtonNext()
    {
        // Waits out the 0.5 s input block from the zoom, blocks input for another 0.3 s, then
        // calls buttonNext on the planet tab.
        yield return new WaitForSeconds(0.5f);
        GUIManager2.instance.BlockInputFor(0.3f);
        yield return new WaitForSeconds(0.3f);
        buttonNext();
    }

    public void ResetZoomGalaxy()
    {
        // Hides the star tab and puts the star map back at the origin and normal scale after the
        // zoom.
        tabObject[0].SetActive(false);
        starSystem.position = Vector3.zero;
        starSystem.localScale = Vector3.one;
    }

    public void ResetZoomPlanet()
    {
        // The tweens are disabled before the reset so they do not move the view again.
        srPlanetSystem.GetComponent<TweenScale>().enabled = false;
        srPlanetSystem.GetComponent<TweenPosition>().enabled = false;
        srPlanetSystem.transform.localScale = Vector3.one;
        srPlanetSystem.transform.position = Vector3.zero;
        // A scale target other than one, as the landing zoom sets, records the current star and
        // planet in FormLanding.
        if (srPlanetSystem.GetComponent<TweenScale>().to != Vector3.one)
        {
            FormLanding.sttChapter = idStarSelect;
            FormLanding.sttPlanet = idPlanetSelect;
        }
    }

    public void OpenPopupQuestionLanding()
    {
        PopUpQuestionLand.instance.Open(null);
    }

    public void OpenFormLanding()
    {
        StartCoroutine(_OpenFormLanding());
    }

    IEnumerator _OpenFormLanding()
    {
        // Pauses briefly before the zoom, then blocks input while it plays.
        yield return new WaitForSeconds(0.3f);

        GUIManager2.instance.BlockInputFor(0.5f);
        srPlanetSystem.GetComponent<TweenPosition>().from = Vector3.zero;
        // Zooms toward the selected planet: the view moves opposite the planet's position, by 120
        // times, and scales from 1 to 120.
        srPlanetSystem.GetComponent<TweenPosition>().to = -120f * planetObj[idPlanetSelect].transform.position;
        srPlanetSystem.GetComponent<TweenPosition>().PlayFromStart();
        srPlanetSystem.GetComponent<TweenScale>().from = Vector3.one;
        srPlanetSystem.GetComponent<TweenScale>().to = 120f * Vector3.one;
        srPlanetSystem.GetComponent<TweenScale>().PlayFromStart();
        FormLanding.sttChapter = idStarSelect;
        FormLanding.sttPlanet = idPlanetSelect;
        // The form switch happens halfway through the scale tween, based on its configured
        // duration.
        yield return new WaitForSeconds(srPlanetSystem.GetComponent<TweenScale>().duration * 0.5f);
        ChangeForm(FormLanding.instance, 0);
    }

    void OnDisable()
    {
        // Leaving the form undoes the planet zoom.
        ResetZoomPlanet();
    }
    public void OpenPopUpChangePlanet()
    {
        // The flag is set before Open so the popup treats this as a planet change.
        PopUpLeavePlanet.instance.isChangePlanet = true;
        PopUpLeavePlanet.instance.Open(null);
    }
}
