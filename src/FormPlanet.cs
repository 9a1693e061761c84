/*
 * Drives the planet-selection screen for the chapter chosen in FormChapter. OnEnable reads the
 * save and the galaxy config, fills the reversed planet list and a separate boss node through
 * ShowPlanet, selects a planet, and starts any pending completion or unlock animation. ShowPlanet
 * collects non-boss planets that are locked or not fully defeated into listRayShadow, and the boss
 * sprite and power text are derived from that count, so the boss must be shown after all other
 * planets. SelectPlanet works as select-then-confirm: a second call with the same id calls
 * buttonNext, which opens the landing popup. RefreshScannedLoc pins a marker to the planet named
 * by the saved TX_location.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class FormPlanet : FormBase2
{
    public GameObject percentGlow;
    public RectTransform rtScannedMarker;
    /// <summary>
    /// Saved scan location in "chapter_planet" form, such as "2_3". OnEnable resets it to null,
    /// RefreshScannedLoc fills it, and buttonNext parses its planet part.
    /// </summary>
    string locTX = null;
    public PlanetBeamOnFinish planetBeamOnFinish;
    public GameObject beamLight;
    public Transform beamContainer;
    public GameObject prefabBeam;
    /// <summary>
    /// Beam particle systems made by RenderBeam. The list survives re-enables, and a planet that
    /// already has a beam is not given another.
    /// </summary>
    public List<ParticleSystem> beams;
    /// <summary>
    /// Static, so the chosen planet id survives closing and reopening the form. ShowPlanet reuses
    /// it as the selection when returning from FormCube.
    /// </summary>
    public static int idPlanetSelect = 0;
    /// <summary>
    /// totalPlanet counts the non-boss planets: save entries minus the boss at index 0.
    /// idLastPlanetUnlock ends up as the planet that OnEnable selects.
    /// </summary>
    public int totalPlanet = 0, idLastPlanetUnlock = 0;
    /// <summary>
    /// Ids of non-boss planets that are locked or not fully cleared. Its size sets the boss sprite
    /// and the power percentage.
    /// </summary>
    public List<int> listRayShadow = new List<int>();
    public Sprite lineConnectOff;
    public FactoryObject listPlanet;
    public Sprite lineConnectOn;
    public Planet bossPlanet;
    public Text textGoldDaily, textDiamondDaily, textPlanetSelect;
    public Image emblemRewardObj, emblemRewardBase, emblemRewardImage;
    public Text textGoldReward;
    public Button buttonContinue;
    public GameObject planetObj;
    public bool isFirst = false;
    static FormPlanet _instance = null;
    /// <summary>
    /// Save values whose first space-separated word is the system id. A non-empty value starts the
    /// matching animation.
    /// </summary>
    string justCompletedPlanet, justUnlockedPlanet;
    /// <summary>
    /// With isDebug on in the Windows editor, the just-completed and just-unlocked flags stay in
    /// the save, so the animations replay on every enable.
    /// </summary>
    public bool isDebug = false;


    /// <summary>
    /// The marker is shown only when a location is saved, the list has items, and the location's
    /// chapter equals the selected chapter. Otherwise it is hidden.
    /// </summary>
    public void RefreshScannedLoc()
    {
        locTX = ConfigManager.DATA_GAMESAVE["TX_location"].ToString();
        if(!String.IsNullOrEmpty(locTX) && listPlanet.listComponents.Count > 0)
        {
            int chapter = int.Parse(locTX.Split('_')[0]);
            if (chapter == FormChapter.idChapterSelect)
            {
                int planet = int.Parse(locTX.Split('_')[1]);
                rtScannedMarker.gameObject.SetActive(true);
                // The data index is converted to the reversed list position. AttachTransform keeps
                // the marker on the icon, and the position is also set here so the marker does not
                // start at its old place.
                Transform gfxNodeTransform = listPlanet.listComponents[GetListPlanetIndex(planet)].GetComponent<Planet>().icon.transform;
                rtScannedMarker.GetComponent<AttachTransform>().target = gfxNodeTransform;
                rtScannedMarker.transform.position = gfxNodeTransform.position;
                
            }
            else
            {
                rtScannedMarker.gameObject.SetActive(false);
            }
        }
        else
        {
            rtScannedMarker.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// List items are in reverse data order, and data index 0 (the boss) sits outside the list.
    /// With 5 config planets, data index 4 maps to item 0 and index 1 maps to item 3.
    /// </summary>
    public int GetListPlanetIndex(int dataIndex)
    {
        return ConfigManager.CONFIG_GALAXY[FormChapter.idChapterSelect]["planets"].Count - dataIndex - 1;
    }

    /// <summary>
    /// Finds and caches the first FormPlanet returned by the scene search on first access.
    /// </summary>
    public static FormPlanet instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = EvneLin.Utils.FindSceneObjectsOfTypeAll<FormPlanet>()[0];
            }
            return _instance;
        }
    }

    public void OnEnable ()
    {
        // Clears state from the previous opening. listRayShadow must be empty before ShowPlanet
        // refills it.
        locTX = null;
        listRayShadow = new List<int>();
        // Until the TERRA final boss is killed, going back returns to the fight form; after that
        // it returns to the chapter form.
        if (!ConfigManager.DATA_GAMESAVE["galaxy"]["TERRA"]["finalBossKilled"].ToBool())
        {
            backForm = FormFight.instance;
        }
        else
        {
            backForm = FormChapter.instance;
        }

        textGoldDaily.text = Mathf.RoundToInt(ConfigManager.GetDailyGold()) + "";
        textDiamondDaily.text = Mathf.RoundToInt(ConfigManager.GetDailyDiamond()) + "";

        // The highest-index config planet is marked unlocked in the save on every opening.
        // idLastPlanetUnlock is only a starting value, and ShowPlanet overwrites it.
        idLastPlanetUnlock = ConfigManager.CONFIG_GALAXY[FormChapter.idChapterSelect]["planets"].Count - 1;
        ConfigManager.DATA_GAMESAVE["galaxy"][FormChapter.idChapterSelect]["planets"][idLastPlanetUnlock]["isUnlocked"] = true;

        totalPlanet = ConfigManager.DATA_GAMESAVE["galaxy"][FormChapter.idChapterSelect]["planets"].Count - 1;

        listPlanet.CreateObj(totalPlanet);

        if (beams == null)
        {
            beams = new List<ParticleSystem>();
        }

        // Item i shows data id totalPlanet - i: with totalPlanet 4, item 0 shows planet 4 and item
        // 3 shows planet 1. Ids are visited high to low, so the lowest unlocked id is left in
        // idLastPlanetUnlock.
        for (int i = 0; i < totalPlanet; i++)
        {
            ShowPlanet(totalPlanet - i, listPlanet.listComponents[i].GetComponent<Planet>());
        }

        // The boss is shown last because its sprite and power read the finished listRayShadow.
        ShowPlanet(0, bossPlanet);

        // Makes the next SelectPlanet call only record the selection, not treat it as a repeat
        // click.
        isFirst = true;

        SelectPlanet(idLastPlanetUnlock);

        // Read after ShowPlanet has run, so listRayShadow already counts the completed planet as
        // cleared when the animation reads it.
        justCompletedPlanet = ConfigManager.DATA_GAMESAVE["justCompletedPlanet"].ToString();

        if (!String.IsNullOrEmpty(justCompletedPlanet))
        {
            StartCoroutine(PlayCompletePlanetAnim());
        }
        else
        {
            beamLight.gameObject.SetActive(false);
        }

        // When returning from FormCube, RefreshScannedLoc must run before buttonNext. buttonNext
        // reads the marker state and parses locTX, which was just reset to null.
        if (FormCube.instance.isBackFormPlanet || FormCube.instance.isBackFormArena)
        {
            FormCube.instance.isBackFormPlanet = false;
            FormCube.instance.isBackFormArena = false;
            RefreshScannedLoc();
            buttonNext();
            PopUpQuestionLand.instance.OpenEditTeam();
        }
        
        planetObj.GetComponent<TweenAlpha>().PlayFromStart();
        // The scale tween starts one short wait after the alpha tween.
        StartCoroutine(PlayEffectOpenPlanet());

        justUnlockedPlanet = ConfigManager.DATA_GAMESAVE["justUnlockedPlanet"].ToString();

        if (!String.IsNullOrEmpty(justUnlockedPlanet))
        {
            StartCoroutine(PlayUnlockPlanetAnim());
        }

        RefreshScannedLoc();
    }


    public IEnumerator PlayEffectOpenPlanet()
    {
        yield return new WaitForSeconds(0.01f);
        planetObj.GetComponent<TweenScale>().PlayFromStart();
    }

    /// <summary>
    /// Plays the beam-to-boss sequence for the planet in justCompletedPlanet. It skips the boss and
    /// planets of other systems. Input is blocked for 5 seconds, which matches the 1 s and 4 s
    /// waits below.
    /// </summary>
    public IEnumerator PlayCompletePlanetAnim()
    {
        string systemId = justCompletedPlanet.Split(' ')[0];
        int planetIndex = ConfigManager.DATA_GAMESAVE["galaxy"][systemId]["planets"].GetIndexByKey(justCompletedPlanet);
        if (planetIndex == 0 || systemId != ConfigManager.DATA_GAMESAVE["galaxy"].GetKeyByIndex(FormChapter.idChapterSelect))
        {
            yield break;
        }

        if (!isDebug || Application.platform != RuntimePlatform.WindowsEditor)
        {
            ConfigManager.DATA_GAMESAVE["justCompletedPlanet"] = string.Empty;
        }

        GUIManager2.instance.BlockInputFor(5);

        Planet planet = listPlanet.listComponents[GetListPlanetIndex(planetIndex)].GetComponent<Planet>();

        // txtPower shows the boss power before this completion, with one more shadow; newPower
        // shows it after. With total 5 and 1 shadow now, old is (2/5+1)*50 = 70% and new is
        // (1/5+1)*50 = 60%.
        planetBeamOnFinish.txtPower.text = Mathf.RoundToInt((((float)listRayShadow.Count + 1) / (float)totalPlanet + 1) * 100 / 2) + "% <color=white>Power</color>";
        planetBeamOnFinish.newPower = Mathf.RoundToInt((((float)listRayShadow.Count) / (float)totalPlanet + 1) * 100 / 2) + "% <color=white>Power</color>";
        // The old sun also counts one more shadow. With total 5 and 1 shadow, floor(6*3/5) = 3
        // gives Boss_3, while the current boss uses floor(6*4/5) = 4.
        planetBeamOnFinish.oldSun = Resources.Load<Sprite>("Prefabs/GUI/Galaxy/PlanetIcons/Boss_" + Mathf.Clamp(Mathf.FloorToInt(6f * (totalPlanet - listRayShadow.Count - 1) / totalPlanet),0,5));
        // The current boss icon is made transparent, and the old sun image is shown in its place.
        bossPlanet.icon.SetAlpha(0);
        planetBeamOnFinish.imgOldSun.gameObject.SetActive(true);

        planet.beam.gameObject.SetActive(true);
        planet.imgCompleted.gameObject.SetActive(false);

        yield return new WaitForSeconds(1);
        planet.beam.gameObject.SetActive(false);
        beamLight.transform.SetParent(planet.transform);
        beamLight.transform.position = planet.icon.transform.position;
        // The shared beamLight is moved onto the planet and aimed at the boss. Stop, Clear and
        // Play restart its particles from empty, so nothing is left over from an earlier run.
        KeepLookingAt kla = beamLight.GetComponentInChildren<ParticleSystem>().gameObject.GetOrAddComponent<KeepLookingAt>();
        kla.target = bossPlanet.transform;
        kla.offset = -90;
        kla.ps = beamLight.GetComponentInChildren<ParticleSystem>();
        kla.ps.Stop(true);
        kla.ps.Clear(true);
        kla.ps.Play(true);
        beamLight.gameObject.SetActive(true);
        yield return new WaitForSeconds(4);
        planet.imgCompleted.gameObject.SetActive(true);
    }

    /// <summary>
    /// Unlike the completion animation, the boss (index 0) is allowed here. The lock fades out over
    /// 0.5 s while growing to double size over 0.6 s.
    /// </summary>
    public IEnumerator PlayUnlockPlanetAnim()
    {
        string systemId = justUnlockedPlanet.Split(' ')[0];
        int planetIndex = ConfigManager.DATA_GAMESAVE["galaxy"][systemId]["planets"].GetIndexByKey(justUnlockedPlanet);
        if (systemId != ConfigManager.DATA_GAMESAVE["galaxy"].GetKeyByIndex(FormChapter.idChapterSelect))
        {
            yield break;
        }

        if (!isDebug || Application.platform != RuntimePlatform.WindowsEditor)
        {
            ConfigManager.DATA_GAMESAVE["justUnlockedPlanet"] = string.Empty;
        }

        Planet planet = planetIndex == 0 ? bossPlanet : listPlanet.listComponents[GetListPlanetIndex(planetIndex)].GetComponent<Planet>(); ;

        yield return new WaitForSeconds(0.2f);

        // The lock is turned back on because ShowPlanet already disabled it for unlocked planets.
        planet.imgLock.gameObject.SetActive(true);
        planet.imgLock.enabled = true;
        TweenAlpha tA = planet.imgLock.gameObject.GetOrAddComponent<TweenAlpha>();
        tA.duration = 0.5f; tA.from = 1; tA.to = 0; tA.PlayFromStart();
        TweenScale tS = planet.imgLock.gameObject.GetOrAddComponent<TweenScale>();
        tS.duration = 0.6f;
        tS.from = Vector3.one;
        tS.to = Vector3.one * 2;
        tS.animationCurve.EaseIn();
        tS.PlayFromStart();
    }

    /// <summary>
    /// Creates one beam per planet at the centre of its icon. KeepLookingAt with a -90 offset keeps
    /// the beam pointed at the boss.
    /// </summary>
    public void RenderBeam(Planet planet)
    {
        planet.beam = Instantiate(prefabBeam).GetComponent<ParticleSystem>();
        planet.beam.transform.SetParent(planet.icon.transform);
        planet.beam.transform.localPosition = Vector3.zero;
        KeepLookingAt kla = planet.beam.gameObject.GetOrAddComponent<KeepLookingAt>();
        kla.target = bossPlanet.transform;
        kla.offset = -90;
        kla.ps = planet.beam;
        beams.Add(planet.beam);
    }

    /// <summary>
    /// Fills a node from the save and config by data id. totalPlanet must be set first, because the
    /// boss branch divides by it.
    /// </summary>
    public void ShowPlanet(int idPlanet, Planet planet)
    {
        planet.id = idPlanet;
        planet.nodeCompletedAmount = ConfigManager.DATA_GAMESAVE["galaxy"][FormChapter.idChapterSelect]["planets"][planet.id]["defeatedEnemies"].Count;
        planet.nodeAmount = ConfigManager.DATA_GAMESAVE["galaxy"][FormChapter.idChapterSelect]["planets"][planet.id]["totalEnemies"].ToInt();
        planet.activeObj.enabled = false;
        planet.goldReward = ConfigManager.CONFIG_GALAXY[FormChapter.idChapterSelect]["planets"][planet.id]["dailyGold"].ToInt();

        if (idPlanet == 0)
        {
            planet.txtNamePlanet.text = "BOSS";
            // The sprite index is floor(6*(total - shadows)/total), clamped to 0..5. Total 4 with
            // 1 shadow gives floor(4.5) = 4, so Boss_4. With no shadows the value is 6, clamped to
            // 5.
            planet.icon.sprite = Resources.Load<Sprite>("Prefabs/GUI/Galaxy/PlanetIcons/Boss_"+ Mathf.Clamp(Mathf.FloorToInt(6f * (totalPlanet - listRayShadow.Count) / totalPlanet), 0, 5));
            planet.txtWeakenBoss.enabled = listRayShadow.Count > 0;
            // Power runs from 50% with no shadows to 100% with all shadows. Total 4 with 2 shadows
            // gives (0.5+1)*50 = 75%.
            planet.txtPower.text = Mathf.RoundToInt((((float)listRayShadow.Count) / (float)totalPlanet + 1) * 100 / 2) + "% <color=white>Power</color>";
        }
        else
        {
            if (planet.beam == null)
            {
                RenderBeam(planet);
            }

            planet.txtDefeatEnemy.text = planet.nodeCompletedAmount + "/" + planet.nodeAmount;
            planet.txtNamePlanet.text = planet.namePlanet = ConfigManager.DATA_GAMESAVE["galaxy"][FormChapter.idChapterSelect]["planets"].GetKeyByIndex(planet.id);
            planet.icon.sprite = Resources.Load<Sprite>("Prefabs/GUI/Galaxy/PlanetIcons/" + ConfigManager.CONFIG_GALAXY[FormChapter.idChapterSelect]["planets"][planet.id]["type"].ToString());

            // Planet 1 has no connector line and is 150 wide. Higher ids are 235 wide, and the
            // line is lit when planet id-1 is unlocked. The boss skips both.
            if (planet.id == 1)
            {
                planet.imgLineConnect.gameObject.SetActive(false);
                planet.GetComponent<RectTransform>().sizeDelta = new Vector2(150, planet.GetComponent<RectTransform>().sizeDelta.y);
            }
            else if (planet.id > 1)
            {
                planet.imgLineConnect.gameObject.SetActive(true);
                planet.GetComponent<RectTransform>().sizeDelta = new Vector2(235, planet.GetComponent<RectTransform>().sizeDelta.y);
                if (ConfigManager.DATA_GAMESAVE["galaxy"][FormChapter.idChapterSelect]["planets"][planet.id - 1]["isUnlocked"].ToBool())
                {
                    planet.imgLineConnect.sprite = lineConnectOn;
                }
                else
                {
                    planet.imgLineConnect.sprite = lineConnectOff;
                }
            }
        }

        // Emblem sprites load only when the config has dropType. The nulls make SelectPlanet hide
        // the emblem.
        if (ConfigManager.CONFIG_GALAXY[FormChapter.idChapterSelect]["planets"][planet.id].ContainsKey("dropType"))
        {
            planet.emblemBaseSprite = Resources.Load<Sprite>("Prefabs/GUI/Equip/Emblem/FormEmblem/Base_" + ConfigManager.CONFIG_GALAXY[FormChapter.idChapterSelect]["planets"][planet.id]["dropType"]);
            planet.emblemSprite = Resources.Load<Sprite>("Prefabs/GUI/Equip/Emblem/FormEmblem/" + ConfigManager.CONFIG_GALAXY[FormChapter.idChapterSelect]["planets"][planet.id]["dropType"]);
        }
        else
        {
            planet.emblemBaseSprite = null;
            planet.emblemSprite = null;
        }
        
        if (ConfigManager.DATA_GAMESAVE["galaxy"][FormChapter.idChapterSelect]["planets"][planet.id]["isUnlocked"].ToBool())
        {
            planet.imgLock.enabled = false;
            // When returning from FormCube, every unlocked planet sets idLastPlanetUnlock to the
            // stored selection, so the previous choice is selected again instead of the lowest
            // unlocked planet.
            if (FormCube.instance.isBackFormPlanet || FormCube.instance.isBackFormArena)
            {
                idLastPlanetUnlock = idPlanetSelect;
            }
            else
            {
                idLastPlanetUnlock = planet.id;
            }
            if (planet.nodeCompletedAmount >= planet.nodeAmount)
            {
                // Writes the conquered state into the save once defeated enemies reach the total.
                ConfigManager.DATA_GAMESAVE["galaxy"][FormChapter.idChapterSelect]["planets"][planet.id]["isConquered"] = true;
                planet.imgCompleted.gameObject.SetActive(true);
                if (planet.beam != null) planet.beam.gameObject.SetActive(false);
                planet.lastObj.SetActive(true);
            }
            else
            {
                planet.imgCompleted.gameObject.SetActive(false);
                if (planet.beam != null) planet.beam.gameObject.SetActive(true);
                planet.lastObj.SetActive(false);
                if(idPlanet != 0)listRayShadow.Add(idPlanet);
            }
        }
        else
        {
            planet.imgLock.enabled = true;
            planet.imgCompleted.gameObject.SetActive(false);
            if (planet.beam != null) planet.beam.gameObject.SetActive(true);
            planet.lastObj.SetActive(false);
            if (idPlanet != 0) listRayShadow.Add(idPlanet);
        }
    }

    /// <summary>
    /// Highlights only the chosen node and shows its reward. A data id maps to list item
    /// totalPlanet - idPlanet.
    /// </summary>
    public void SelectPlanet(int idPlanet)
    {
        for (int i = 0; i < listPlanet.listComponents.Count; i++)
        {
            listPlanet.listComponents[i].GetComponent<Planet>().activeObj.enabled = false;
        }
        bossPlanet.activeObj.enabled = false;

        Planet planet;

        if (idPlanet != 0)
        {
            planet = listPlanet.listComponents[totalPlanet - idPlanet].GetComponent<Planet>();
        }
        else
        {
            planet = bossPlanet;
        }

        planet.activeObj.enabled = true;

        if (planet.emblemSprite != null)
        {
            emblemRewardObj.gameObject.SetActive(true);
            emblemRewardBase.sprite = planet.emblemBaseSprite;
            emblemRewardImage.sprite = planet.emblemSprite;
        }
        else
        {
            emblemRewardObj.gameObject.SetActive(false);
            emblemRewardBase.sprite = null;
            emblemRewardImage.sprite = null;
        }

        if (idPlanet == 0)
        {
            percentGlow.SetActive(false);
            textPlanetSelect.text = "Defeat <color=#ffd570>" + planet.txtNamePlanet.text + "</color> to get reward:";
        }
        else
        {
            percentGlow.SetActive(true);
            textPlanetSelect.text = "Complete <color=#FFFAAE>100%</color> <color=#ffd570>" + planet.txtNamePlanet.text + "</color> to get reward:";
        }

        textGoldReward.text = "+" + planet.goldReward;
        // Continue is clickable only for unlocked planets.
        buttonContinue.interactable = ConfigManager.DATA_GAMESAVE["galaxy"][FormChapter.idChapterSelect]["planets"][idPlanet]["isUnlocked"].ToBool();

        if (!isFirst)
        {
            if (idPlanetSelect == idPlanet) // Click đúp
            {
                buttonNext();
            }
            else
            {
                idPlanetSelect = idPlanet; // Click Planet khác
            }
        }
        else
        {
            isFirst = false; // Click lần đầu
            idPlanetSelect = idPlanet;
        }
    }

    public void buttonNext()// Khi planet đã được chọn rồi và chọn lại lần hai => chuyển sang form explore
    {
        if (!ConfigManager.DATA_GAMESAVE["galaxy"][FormChapter.idChapterSelect]["planets"][idPlanetSelect]["isUnlocked"].ToBool()) return;

        // An empty boss entry in the config means the planet has no content. A warning is shown
        // instead of the popup.
        if(FormChapter.idChapterSelect >= 0 && idPlanetSelect >= 0 && String.IsNullOrEmpty(ConfigManager.CONFIG_GALAXY[FormChapter.idChapterSelect]["planets"][idPlanetSelect]["boss"].ToString()))
        {
            PopUpWarning.instance.Show("UNEXPLORED", "This planet is not yet explored.\nPlease wait for the next update.");
            return;
        }

        PopUpQuestionLand.instance.Open();

        // Explore is offered only for the scanned planet. The && makes locTX parse only when the
        // marker is active, and RefreshScannedLoc activates it only when locTX is non-empty.
        PopUpQuestionLand.instance.btnExplore.gameObject.SetActive(rtScannedMarker.gameObject.activeSelf && idPlanetSelect == int.Parse(locTX.Split('_')[1]));
        PopUpQuestionLand.instance.scanSlotLock.SetActive(PopUpQuestionLand.instance.btnExplore.gameObject.activeSelf);
    }
}
