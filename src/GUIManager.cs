/*
 * Runs the main menu scene as a singleton: Awake returns to scene 0 unless BufferManager has
 * loaded, then sets up the camera and builds the gate-opening tween. Start resets GameManager's
 * per-match settings, runs the OpenGate coroutine, sets the two character portraits and shows
 * either the main menu or the galaxy. Forms are pushed onto formStack so only the top one has
 * focus. A match starts in StartGame, which closes the gate; OnAnimStartComplete then loads scene
 * 2 with activation held, Update fills the logo loader, and OnShowEmblemComplete lets the scene
 * activate. Static flags carry state across scene loads, such as announcements shown once the gate
 * has opened.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System;
using Facebook.Unity;
using EvneLin;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using LitJson;
using System.Collections.Generic;
using TMPro;
using GooglePlayGames;

public class GUIManager : BaseGameObject {

    /// <summary>
    /// Set in Awake only after the BufferManager check passes; static helpers and StartGame reach
    /// the popups through it.
    /// </summary>
    public static GUIManager instance;

    public GameObject debugContainer;

    public Sprite spriteBtnMove;
    public Sprite spriteBtnEnter;
    public Sprite spriteBtnSelect;
    public Sprite spriteBtnFight;
    public Sprite spriteBtnStart;
    public Sprite spriteBtnNext;

    /// <summary>
    /// These statics outlive a scene reload. Start reads isReturningFromGalaxy and clears it; Start
    /// sets isNewStory and InitNewStory clears it.
    /// </summary>
    public static GameObject draggingObject;
    public static bool isReturningFromGalaxy;
    public static bool isJustDefeatedGalaxyNode;
    public static bool isNewStory;

    public TweenPosition twnPos_topCover;
    public SimpleTooltip sTooltip;
    public CanvasGroup cg_btnCube;
    public PopUpUnlock popUpUnlock;
    public TweenScale twnScale_cubeButton;
    public PopUpEnergy popUpEnergy;
    public Image imgEnergyFill;
    public Text txtEnergy;
    public TweenPosition twnPos_btnEnergy;
    /// <summary>
    /// Backing fields for the txtDiamond, txtRep and txtGold properties. Their setters repaint the
    /// labels, while Start writes these fields directly and then refreshes by hand.
    /// </summary>
    private Text _txtDiamond;
    public Text[] txtDiamonds;
    public PopUpDiamond popUpDiamond;
    public TweenPosition twnPos_btnDiamond;
    public FormDiamond formDiamond;
    public FormLottery formLottery;
    public Text txtSendGotInfo;
    public Color colorUpgradeMax;
    public Color colorUpgradeNormal;
    public Text txtVersion;
    public GameObject topButtonsGrp;
    public FormAchievement formAchievement;
    public Color colorEquipped;
    public Color colorEquipUnavailable;
    public ButtonGift btnGift;
    public PopUpGift popUpGift;
    public FormGift formGift;
    public TweenAlpha twnAlpha_titleGlow;
    private Text _txtRep;
    public Text[] txtReps;
    public TweenPosition twnPos_btnRep;
    public DialogBox dialogBox;
    public PopUpMisc popUpMisc;
    public PopUpEquip popUpEquip;
    private Text _txtGold;
    public Text[] txtGolds;
    public TweenPosition twnButtonBack;
    public TweenAlpha[] twnChangeChar;
    public TweenPosition[] twnVS;
    public TweenAlpha twnAlpha_btnStartAdd;
    public TweenAlpha twnAlpha_btnStartRing;
    public TweenScale twnScale_btnStartRing;
    public FormStory formStory;
    public FormVersus formVersus;
    public Transform mainContainer;
    public PopUpUpgrade popUpUpgrade;
    public PopUpGold popUpGold;
    public TweenPosition twnPos_btnGold;
    public Image logoLoader;
    public TweenAlpha twnAlpha_emblem;
    public UITweener[] startGameTweens;
    public Camera mainCamera;
    public Canvas mainCanvas;
    public RectTransform mainRectT;
    public TweenOrthoSize twnOrtSize;
    public TweenPosition twnPos_camera;
    public RectTransform focusedRect;
    public FormSettings formSettings;
    public FormGold formGold;
    public FormMap formMap;
    private bool isShowingEmblem;
    private bool showCombinedTut;
    public TweenAlpha twnAlpha_btnStart;
    public TweenColor twnColor_btnStartText;
    public Image imgBtnStartText;
    public Button btnStart;
    public EventSystem eventSystem;
    public FormDebugLogin formDebugLogin;
    public FPS_CSharp fpsDisplay;

    /// <summary>
    /// Assigning the property repaints the diamond labels right away, as BackToMainScreen does.
    /// </summary>
    public Text txtDiamond {
        get { return _txtDiamond; }
        set {
            _txtDiamond = value;
            RefreshDiamond();
        }
    }

    public Text txtRep {
        get { return _txtRep; }
        set {
            _txtRep = value;
            RefreshRep();
        }
    }

    public Text txtGold {
        get { return _txtGold; }
        set {
            _txtGold = value;
            RefreshGold();
        }
    }

    /// <summary>
    /// If the buffers are not loaded, the scene switches to index 0 and returns before instance is
    /// set or base.Awake runs, so this menu does not initialise at all.
    /// </summary>
    protected override void Awake() {
        if (!BufferManager.loaded) {
            SceneManager.LoadScene(0);
            return;
        }

        instance = this;
        ConfigManager.ApplyRefRes();
        GameManager.instance = null;
		innerZone.SetActive(false);
		Time.timeScale = 1f;
        if (mainCanvas == null)
        {
            mainCanvas = GameObject.FindObjectOfType<Canvas>();
        }
        focusedRect = mainRectT;
        if (mainCamera == null)
        {
            mainCamera = Camera.main;
        }
        mainCamera.orthographicSize = maxOrtSize;
        // Orthographic size per canvas unit of height, used by ZoomTo. With maxOrtSize 540 and a
        // canvas 1080 high it is 0.5.
        ortSizeOnHeight = maxOrtSize / mainRectT.sizeDelta.y;
        twnOrtSize = mainCamera.GetComponent<TweenOrthoSize>();
        twnPos_camera = mainCamera.GetComponent<TweenPosition>();
        formStack = new List<FormBase>();
        // The opening tween is added at runtime to the same object as the closing one. It moves
        // that object from y 794 to 2500 in 0.4 s and calls OnFinishedOpenGate when it ends. It
        // starts disabled so it only runs when OpenGate plays it.
        twnPos_OpenGate = twnPos_CloseGate.gameObject.AddComponent<TweenPosition>();
        twnPos_OpenGate.from = new Vector3(0, 794, 0);
        twnPos_OpenGate.to = new Vector3(0, 2500, 0);
        twnPos_OpenGate.duration = 0.4f;
        twnPos_OpenGate.animationCurve = AnimationCurve.EaseInOut(0, 0, 1, 1);
        twnPos_OpenGate.enabled = false;
        twnPos_OpenGate.AddOnFinished(new EventDelegate.Callback(OnFinishedOpenGate));
        GameManager.forceNoEmblem = false;
		base.Awake();
    }

    /// <summary>
    /// Adds click sounds to every Button, Toggle and EventTrigger under the parent, inactive ones
    /// included. Each EventTrigger gets the sound only on its first PointerDown entry, and triggers
    /// tagged IgnoreAudio are skipped.
    /// </summary>
    public static void AttachUIAudio(GameObject targetParent) {
        foreach (Button btn in targetParent.GetComponentsInChildren<Button>(true)) {
            btn.onClick.AddListener(AudioManager.instance.OnButtonClick);
        }
        foreach (Toggle tog in targetParent.GetComponentsInChildren<Toggle>(true)) {
            tog.onValueChanged.AddListener(AudioManager.instance.OnToggleClick);
        }
        foreach (EventTrigger evTrig in targetParent.GetComponentsInChildren<EventTrigger>(true)) {
            for (int i = 0; i < evTrig.triggers.Count; i++) {
                if (evTrig.triggers[i].eventID == EventTriggerType.PointerDown && evTrig.tag != "IgnoreAudio") {
                    evTrig.triggers[i].callback.AddListener(AudioManager.instance.OnButtonDown);
                    break;
                }
            }
        }
    }

    public string strColorMaxStat = "FFDF59";

    /// <summary>
    /// All start true. The collapse and close-finished handlers check them so a button is only
    /// hidden if it is marked shown, and only deactivated if it is still marked hidden.
    /// </summary>
    private bool isBtnLotteryShown = true,
        isBtnGoldShown = true,
        isBtnEnergyShown = true,
        isBtnDiamondShown = true,
        isBtnRepShown = true;

    protected override void Start() {
        DebugManager.Log("GUIManager Start()");

        // The FPS readout and debug panel show only for a debug login or when running in the
        // Windows editor.
        if (ConfigManager.isLoggedInDebug || Application.platform == RuntimePlatform.WindowsEditor) {
            fpsDisplay.gameObject.SetActive(true);
            debugContainer.SetActive(true);
        } else {
            fpsDisplay.gameObject.SetActive(false);
            debugContainer.SetActive(false);
        }

        // The maximum is refreshed first because RefreshEnergy prints current/max.
        ConfigManager.RefreshMaxEnergy();
        RefreshEnergy();
        

        // Every time the menu starts, these match settings go back to the same defaults, so
        // nothing from the last match is carried into the next one.
        shownSurvey = false;
        GameManager.char0Handicap = 1;
        GameManager.char1Handicap = 1;
		GameManager.currentIntroMapIndex = -1;

        GameManager.isPlanetBoss = false;
		GameManager.isSystemBoss = false;
        GameManager.teamHeroIndex = -1;
		GameManager.aiPowerRating = -1;
		GameManager.aiPowerMult = 1f;
		GameManager.aiUpgradeLevel = 0;
		GameManager.aiExpLevel = 0;
		GameManager.aiLevel = -1;
        GameManager.isGalaxyAwaken = false;

        GameManager.canKnockdown = -1;
        GameManager.canUseHeavy = -1;
        GameManager.canDefMultiKnockdown = -1;
        GameManager.canUseMultiKnockdown = -1;
        GameManager.canUseShield = -1;
        GameManager.canUseSkill1 = -1;
        GameManager.canUseSkill2 = -1;
        GameManager.canUseSkill3 = -1;

        AttachUIAudio(mainCanvas.gameObject);
        

        base.Start();

        GameManager.mapId = null;
        txtVersion.text = "v" + Application.version;
        txtBeta.gameObject.SetActive(!string.IsNullOrEmpty(ConfigManager.betaPrefix));
        StartCoroutine(OpenGate());
        formGalaxy.Open();

		// Consumed once. lastFormName is static, so it still holds the top form from before the
		// match and picks which screen to reopen.
		if(isReturningFromIngame) {
			isReturningFromIngame = false;
			switch(lastFormName) {
				case "FormStory"	:	case "FormVersus"		:	formGalaxy.Open(); break;
				case "PopUpEnergy"	:	popUpEnergy.Open(); break;
			}
		}

		string charId = ConfigManager.DATA_GAMESAVE["character"].ToString();
		string enemyId = null;
        // First launch: the player gets baseHeroIds[0] and faces baseHeroIds[1]. The save flag is
        // cleared and a new story is built. Otherwise the opponent is the story hero at the saved
        // stage index.
        if (ConfigManager.DATA_GAMESAVE["isFirstTime"].ToBool()) {
			enemyId = ConfigManager.baseHeroIds[1];
            charId = ConfigManager.baseHeroIds[0];
            isNewStory = true;
            ConfigManager.DATA_GAMESAVE["isFirstTime"] = false;
			InitNewStory(ConfigManager.baseHeroIds[0]);
            innerZone.SetActive(true);
        } else {
			innerZone.SetActive(true);
			enemyId = ConfigManager.currentHeroIds[ConfigManager.DATA_GAMESAVE["story"]["stage"].ToInt()];
            isNewStory = false;
        }
		twnChangeChar[0].GetComponent<Image>().sprite = Resources.Load<Sprite>("Prefabs/GUI/Avatar/Full/" + charId);
        twnChangeChar[0].GetComponent<Image>().SetNativeSize();
        twnChangeChar[1].GetComponent<Image>().sprite = Resources.Load<Sprite>("Prefabs/GUI/Avatar/Full/" + enemyId);
        twnChangeChar[1].GetComponent<Image>().SetNativeSize();
        
        StartCoroutine(DelayFlyIn());
        // Setting the fields directly skips the property setters. RefreshGold also runs
        // RefreshDiamond, so all three counters are painted by the next two calls.
        _txtGold = txtGolds[0];
        
		_txtRep = txtReps[0];
        _txtDiamond = txtDiamonds[0];
        RefreshGold();
        RefreshRep();
        formAchievement.Refresh();
		// Coming back from a galaxy fight skips the main menu and goes to the current planet. The
		// flag is cleared so a later reload shows the menu again.
		if(isReturningFromGalaxy) {
			ShowMainMenu(false);
			isReturningFromGalaxy = false;
			formGalaxy.OpenCurrentPlanet();
		} else {
			ShowMainMenu(true);
		}

        RefreshLoginDebug();
    }

    /// <summary>
    /// Debug login id 2 shows an alternate image and music. The clip is only swapped and restarted
    /// when it differs, so calling this again does not restart the track.
    /// </summary>
    public void RefreshLoginDebug() {
        if (ConfigManager.debugLoginId == 2) {
            formDebugLogin.imgCyribex.gameObject.SetActive(true);
            if (AudioManager.instance.asBGM.clip != formDebugLogin.acCyribexBGM) {
                AudioManager.instance.asBGM.clip = formDebugLogin.acCyribexBGM;
                AudioManager.instance.asBGM.Play();
            }
        } else {
            formDebugLogin.imgCyribex.gameObject.SetActive(false);
            if (AudioManager.instance.asBGM.clip != acBGM_standard) {
                AudioManager.instance.asBGM.clip = acBGM_standard;
                AudioManager.instance.asBGM.Play();
            }
        }
    }

    public AudioClip acFlyIn;

    /// <summary>
    /// Waits half a second, then plays the fly-in clip twice at volume 0.7. The two calls differ
    /// only in their last argument.
    /// </summary>
    private IEnumerator DelayFlyIn() {
        yield return new WaitForSeconds(0.5f);
        AudioManager.instance.Play(acFlyIn, false, Vector3.zero, 0.7f, 0f);
        AudioManager.instance.Play(acFlyIn, false, Vector3.zero, 0.7f, 0.3f);
    }

    /// <summary>
    /// Pixel width over height, e.g. 1920×1080 gives about 1.78.
    /// </summary>
    public float camRatio {
        get { return (float)mainCamera.pixelWidth / (float)mainCamera.pixelHeight; }
    }

	/// <summary>
	/// Frames targetRect with the camera. If the rect is wider than the screen, its width sets the
	/// height to fit. Example with camRatio 1.78 and a 1000×400 rect: ratio 2.5 &gt; 1.78, so the
	/// height becomes 1000/1.78 ≈ 562, and with ortSizeOnHeight 0.5 the size is about 281. The
	/// tweens are only prepared and left disabled here. ApplyZoomTo plays them.
	/// </summary>
	public void ZoomTo(RectTransform targetRect, float time = 0.2f) {
		float targetRatio = targetRect.sizeDelta.x / targetRect.sizeDelta.y;
		float orthoSize = 0;
        float targetHeight = targetRect.sizeDelta.y;
        if (targetRatio > camRatio) {
            targetHeight = targetRect.sizeDelta.x / camRatio;
        }
        orthoSize = ortSizeOnHeight * targetHeight;
        twnOrtSize.from = mainCamera.orthographicSize;
        twnOrtSize.to = orthoSize;
        twnOrtSize.duration = time;
        twnOrtSize.ResetToBeginning();
		twnOrtSize.enabled = false;

        Vector3 targetPos = targetRect.transform.position;
		float targetHalfWidth = targetHeight * camRatio / 2;
		// Clamps the camera's x so half the view width stays inside the main canvas, scaled by the
		// container's y scale.
		targetPos.x = Mathf.Clamp (targetPos.x, (-mainRectT.sizeDelta.x / 2 + targetHalfWidth) * mainContainer.localScale.y, (mainRectT.sizeDelta.x / 2 - targetHalfWidth) * mainContainer.localScale.y);
        targetPos.z = -900;
        twnPos_camera.from = mainCamera.transform.position;
        twnPos_camera.to = targetPos;
        twnPos_camera.duration = time;
        twnPos_camera.ResetToBeginning();
		twnPos_camera.enabled = false;

		StartCoroutine(ApplyZoomTo(targetRect));

	}

	/// <summary>
	/// Polls every 0.01 s until the gate has opened, so a zoom asked for during the opening plays
	/// only afterwards. focusedRect changes only once the zoom starts.
	/// </summary>
	private IEnumerator ApplyZoomTo(RectTransform targetRect) {
		while(isOpeningGate) {
			yield return new WaitForSeconds(0.01f);
		}
		twnOrtSize.PlayForward();
		twnPos_camera.PlayForward();
		focusedRect = targetRect;
	}

    /// <summary>
    /// Keeps the canvas height and sets its width to height × camRatio, e.g. 1080 at 1.78 gives
    /// about 1920.
    /// </summary>
    public void RefreshCanvasSize() {
        mainRectT.sizeDelta = new Vector2(mainRectT.sizeDelta.y * camRatio, mainRectT.sizeDelta.y);
    }

    public Text txtBeta;
    public string backupTT_desc;
    Transform backupTT_attach;
    Vector3 backupTT_pos;
    bool backupTT_autoHide;
    float backupTT_lifeTime;
    int backupTT_alignType;
    Action backupTT_onHide;
    Vector3 backupTT_offset;

    /// <summary>
    /// Saves every argument of the tooltip on screen so RestoreTooltip can show it again after
    /// another tooltip has replaced it.
    /// </summary>
    public void BackupTooltip() {
        backupTT_desc = sTooltip.txtTooltip.text;
        backupTT_attach = sTooltip.attachObject;
        backupTT_pos = sTooltip.targetWorldPos;
        backupTT_autoHide = sTooltip.isAutoHide;
        backupTT_lifeTime = sTooltip.lifeTime;
        backupTT_alignType = sTooltip.alignType;
        backupTT_onHide = sTooltip.OnHide;
        backupTT_offset = sTooltip.posOffset;
    }

    public void RestoreTooltip() {
        // Does nothing unless a description was backed up. Clearing it afterwards means a second
        // restore does nothing.
        if (!string.IsNullOrEmpty(backupTT_desc)) {
            sTooltip.Show(backupTT_desc, backupTT_pos, backupTT_attach, backupTT_autoHide, backupTT_lifeTime, backupTT_alignType,
                backupTT_onHide, backupTT_offset);
            backupTT_desc = null;
        }
    }

    float lastCamRatio;

    protected override void Update() {
        if (InputManager.GetMouseButtonDown(0)) {
            // Any click closes a tooltip that was shown with auto-hide.
            if (sTooltip.isOpened && sTooltip.isAutoHide) {
                sTooltip.Hide();
            }
        }

        float camRatio = this.camRatio;
        // lastCamRatio starts at 0, so the canvas is sized on the first frame and again whenever
        // the window's ratio changes.
        if (lastCamRatio != camRatio) {
            RefreshCanvasSize();
            lastCamRatio = camRatio;
        }

        // Runs only while a game scene is loading and the emblem has not started. Unity holds
        // progress near 0.9 while scene activation is off, so 0.89 or more counts as fully loaded.
        if (async != null && !isShowingEmblem) {
			float fillTo = async.progress;
			if(async.progress >= 0.89f) {
				fillTo = 1f;
			}
			if(fillTo > logoLoader.fillAmount) {
            	// The fill grows by maxLoadSpeed (2) per real-time second, so a full loader takes
            	// at least 0.5 s even if loading is instant.
            	logoLoader.fillAmount += RealTime.deltaTime * maxLoadSpeed;
			}
            // Once full, the emblem fades in and isShowingEmblem stops this block from running
            // again.
            if (logoLoader.fillAmount >= 1) {
                twnAlpha_emblem.PlayForward();
                isShowingEmblem = true;
            }
        }

		base.Update();
    }

    /// <summary>
    /// Lets the held game scene activate. Without this the loaded scene never switches in.
    /// </summary>
    public void OnShowEmblemComplete() {
        if (async != null)
        {
            async.allowSceneActivation = true;
        }
    }

    public void OnCloseGateComplete() {
        foreach (ParticleSystem ps in particles_closeGateSmoke) {
            ps.Play();
        }
    }

    public override bool ProcessKey(KeyCode key) {
        // The galaxy form handles a key first; only keys it does not consume reach the base
        // handler.
        if (formGalaxy.ProcessKey(key)) {
            return true;
        }
        return base.ProcessKey(key);
    }

    public void ConfirmExit() {
        popUpMisc.ShowPopUp("EXIT GAME", "Do you want to exit the game?", OnExitConfirm, true);
    }

    public void OnExitConfirm(bool answer) {
        if (answer) {
            Exit();
        }
    }

    public void Exit() {
        Application.Quit();
    }

    #region Buttons Show/Hide

	public TweenAlpha twnAlpha_StarGlow;
    public TweenScale twnScale_showGalaxy_bg;
    /// <summary>
    /// Showing is refused while the gate is closed or opening. Hiding is always allowed. The button
    /// grows in 0.3 s and shrinks in 0.25 s, and its particles are stopped and cleared when hidden.
    /// </summary>
    public void ShowBtnLottery(bool isShown = true) {
        if (isShown)
        {
            if (isGateClosed || isOpeningGate) return;
        }
        isBtnLotteryShown = isShown;
        cg_btnCube.blocksRaycasts = isShown;
        if (isShown)
        {
            twnScale_cubeButton.delay = 0;
            twnScale_cubeButton.duration = 0.3f;
            twnScale_cubeButton.PlayForward();
            cubePS.Play();
        }
        else
        {
            twnScale_cubeButton.delay = 0;
            twnScale_cubeButton.duration = 0.25f;
            twnScale_cubeButton.PlayReverse();
            cubePS.Stop();

            cubePS.Clear();

        }
    }

    public void ShowBtnGold(bool isShown = true) {
    }

    public void ShowBtnDiamond(bool isShown = true) {
    }

    public void ShowBtnEnergy(bool isShown = true) {
    }

    public void ShowBtnRep(bool isShown = true) {
    }

    public TweenPosition twnPos_btnTraining;

    public void OnClickTraining() {
        popUpMisc.ShowPopUp("TUTORIAL", "Do you want to go through the tutorial?", OnAnswerShowTut, true);
    }

    /// <summary>
    /// Either answer starts training, because mapId is set to Training before OnCollapsedAll. A yes
    /// only makes StartGame run it as the combined tutorial.
    /// </summary>
    public void OnAnswerShowTut(bool answer) {
        showCombinedTut = answer;
        GameManager.mapId = "Training";

        OnCollapsedAll();
    }

    /// <summary>
    /// Acts on whichever screen is active. With no forms open, or the pre-fight popup open, it
    /// leaves the main menu or opens the galaxy item for the selected tab: 0 system, 1 planet, any
    /// other enemy.
    /// </summary>
    public void OnClickStart() {
        PlayBtnStartRing();
        GameManager.isMultiplayer = false;
        if (formStack.Count == 0 || (formGalaxy.popUpPreFight.isOpened)) {
            if (isMainMenuShown) {
                ShowMainMenu(false);
            }
            else if (formGalaxy.selectedTabIndex == 0) {
                formGalaxy.OnClickSystem(formGalaxy.selectedSystemIndex);
            } else if (formGalaxy.selectedTabIndex == 1) {
                formGalaxy.OnClickPlanet(formGalaxy.selectedPlanetIndex);
            } else {
                formGalaxy.OnClickEnemy(formGalaxy.selectedEnemyIndex);
            }
        }
        else if (formSelectHeroLite.isOpened) {
            if (formSelectHeroLite.selectedPlayerHeroIndex >= 0) {
                formSelectHeroLite.ConfirmSelection();
            }
        }
        else if (formVersus.isOpened) {
            // Versus difficulty: max stage level minus the story stage, moved by −1, 0 or +1
            // (Random.Range's int max is exclusive), clamped to 0..max. With max 10 and stage 4
            // the level is 6, so the fight is 5, 6 or 7.
            GameManager.stageLevel = ConfigManager.maxStageLevel - ConfigManager.DATA_GAMESAVE["story"]["stage"].ToInt();
            DebugManager.Log("stageLevel before randomize: " + GameManager.stageLevel);
            GameManager.stageLevel = Mathf.Clamp(GameManager.stageLevel + UnityEngine.Random.Range(-1, 2), 0f, ConfigManager.maxStageLevel);
            DebugManager.Log("> stageLevel after randomize: " + GameManager.stageLevel);
            StartGame(GameType.Versus, ConfigManager.baseMapIds[UnityEngine.Random.Range(0, ConfigManager.baseMapIds.Length)],
                ConfigManager.DATA_GAMESAVE["character"].ToString(), ConfigManager.baseHeroIds[formVersus.currentHeroIndex]);
        }
        else if (formStory.isOpened) {
            // Only the enemy tab starts a fight, and only for an enemy at or above the saved stage
            // index. With 5 story heroes and enemy 4 chosen, stageLevel is 5 − 1 − 4 = 0.
            if (formStory.selectedTabIndex == 1 && formStory.selectedEnemy >= ConfigManager.DATA_GAMESAVE["story"]["stage"].ToInt()) {
                GameManager.stageLevel = ConfigManager.currentHeroIds.Length - 1 - formStory.selectedEnemy;
                StartGame(GameType.Story, ConfigManager.currentMapIds[formStory.selectedEnemy],
                    ConfigManager.DATA_GAMESAVE["character"].ToString(), ConfigManager.currentHeroIds[formStory.selectedEnemy]);
            }
        }
        else {
            GameManager.mapId = null;
        }
    }

    /// <summary>
    /// Builds the story roster and maps from the config index lists into baseHeroIds and
    /// baseMapIds, and copies both into the save. An empty storyId marks a first story: the stage
    /// is set to the last hero index, so the story counts down toward 0, and a new GUID becomes the
    /// story id.
    /// </summary>
    public void InitNewStory(string heroId) {
        isNewStory = false;
		bool isFirstTime = string.IsNullOrEmpty(ConfigManager.storyId);
		List<string> newHeroIds = null;

        newHeroIds = new List<string>();
        for (int i = 0; i < ConfigManager.CONFIG_Game["storyHeroes"].Count; i++) {
            string storyHeroId = ConfigManager.baseHeroIds[ConfigManager.CONFIG_Game["storyHeroes"][i].ToInt()];
			newHeroIds.Add(storyHeroId);
		}
		ConfigManager.currentHeroIds = newHeroIds.ToArray();

		ConfigManager.DATA_GAMESAVE["story"]["bosses"] = LitJson.JsonMapper.ToObject("[]");
		for(int i = 0; i < ConfigManager.currentHeroIds.Length; i++) {
			ConfigManager.DATA_GAMESAVE["story"]["bosses"].Add(ConfigManager.currentHeroIds[i]);
		}

		ConfigManager.currentMapIds = new string[ConfigManager.CONFIG_Game["storyMaps"].Count];
		ConfigManager.DATA_GAMESAVE["story"]["maps"] = LitJson.JsonMapper.ToObject("[]");
		for(int i = 0; i < ConfigManager.CONFIG_Game["storyMaps"].Count; i++) {
			ConfigManager.currentMapIds[i] = ConfigManager.baseMapIds[ConfigManager.CONFIG_Game["storyMaps"][i].ToInt()];
			ConfigManager.DATA_GAMESAVE["story"]["maps"].Add(ConfigManager.currentMapIds[i]);
		}

		if(isFirstTime) {
			DebugManager.Log("is first time!!");
			ConfigManager.DATA_GAMESAVE["story"]["stage"] = ConfigManager.currentHeroIds.Length - 1;
			ConfigManager.storyId = Guid.NewGuid().ToString();
			ConfigManager.DATA_GAMESAVE["storyId"] = ConfigManager.storyId;
		}

        ConfigManager.DATA_GAMESAVE["character"] = heroId;
        // Assumes the save already has a bosses entry for this hero.
        ConfigManager.DATA_GAMESAVE["bosses"][heroId]["isPlayed"] = true;
        
        ConfigManager.charId = heroId;
        twnChangeChar[0].GetComponent<Image>().sprite = Resources.Load<Sprite>("Prefabs/GUI/Avatar/Full/" + heroId);
        twnChangeChar[0].GetComponent<Image>().SetNativeSize();
		twnChangeChar[1].GetComponent<Image>().sprite = Resources.Load<Sprite>("Prefabs/GUI/Avatar/Full/" + ConfigManager.currentHeroIds[ConfigManager.DATA_GAMESAVE["story"]["stage"].ToInt()]);
		twnChangeChar[1].GetComponent<Image>().SetNativeSize();

		// Saved before the analytics report. The report shows the play-through count before it is
		// increased.
		ConfigManager.SaveGame();

		Singleton<GoogleAnalyticManager>.Instance.ReportEvent(EventCategory.NewStory, "char: " + heroId + "; gold: " + ConfigManager.DATA_GAMESAVE["gold"].ToInt() + "; rep: " + ConfigManager.DATA_GAMESAVE["rep"].ToInt() + "; playThrough: " + ConfigManager.PlayThrough);
		ConfigManager.PlayThrough++;
	}

    public UITweener[] collapseAllTweens;

	public GameObject blocker;

    /// <summary>
    /// Undoes CollapseAll: replays the collapse tweens in reverse, enables raycasts again, restarts
    /// the particles and shows the lottery button.
    /// </summary>
    public void ExpandAll() {
        isAllCollapsed = false;
        foreach (UITweener twn in collapseAllTweens) {
			twn.PlayReverse();
        }
        foreach (CanvasGroup cg in collapseAllCGs) {
            cg.blocksRaycasts = true;
        }
        foreach (ParticleSystem ps in startGameDisableParticles) {
            ps.Play();
        }
        ShowBtnLottery(true);
        ShowBtnEnergy(true);
        ShowBtnDiamond(true);
    }

    public CanvasGroup[] collapseAllCGs;

    /// <summary>
    /// Plays the collapse tweens and blocks raycasts on the collapsed groups. The hideButtonTeam
    /// default of true hides the galaxy team button. ShowMainMenu passes false to keep it.
    /// </summary>
    public void CollapseAll(bool hideButtonTeam = true) {
        isAllCollapsed = true;
        foreach (UITweener twn in collapseAllTweens) {
            twn.PlayForward();
        }
        foreach (CanvasGroup cg in collapseAllCGs) {
            cg.blocksRaycasts = false;
        }
        if (formSettings.isOpened) {
            formSettings.Close();
        }
        if (isBtnGoldShown) {
            ShowBtnGold(false);
        }
        if (isBtnEnergyShown) {
            ShowBtnEnergy(false);
        }
        if (isBtnRepShown) {
            ShowBtnRep(false);
        }
        if (isBtnDiamondShown) {
            ShowBtnDiamond(false);
        }
        if (isBtnLotteryShown) {
            ShowBtnLottery(false);
        }
        foreach (ParticleSystem ps in startGameDisableParticles) {
            ps.Stop();
            ps.Clear();
        }
        formGalaxy.ShowBtnTeam(!hideButtonTeam);
    }

    /// <summary>
    /// Does something only for the Training map, whose level comes from the story stage the same
    /// way as in versus but without the random offset.
    /// </summary>
    public void OnCollapsedAll() {
        if (GameManager.mapId == "Training") {
            GameManager.stageLevel = ConfigManager.maxStageLevel - ConfigManager.DATA_GAMESAVE["story"]["stage"].ToInt();
            StartGame(GameType.Training, "Training");
        }
    }

    public ParticleSystem cubePS;
	public ParticleSystem[] startGameDisableParticles;
	public TweenImageFill twnImgFill_logoLoader;

	/// <summary>
	/// Training skips the energy check. Story needs winCostEnergy and Galaxy needs
	/// winCostEnergyGalactic; other game types are not checked. On too little energy the energy
	/// popup opens and nothing else changes.
	/// </summary>
	public void StartGame(GameType gameType, string mapId, string char0Id = null, string char1Id = null) {
        if (mapId != "Training") {
            if (gameType == GameType.Story && ConfigManager.currentEnergy < ConfigManager.winCostEnergy ||
                gameType == GameType.Galaxy && ConfigManager.currentEnergy < ConfigManager.winCostEnergyGalactic) {
                instance.popUpEnergy.Open();
                return;
            }
        }

        DisableStartButton();
        GameManager.isTutorial = false;
		// showCombinedTut was set by the training prompt; OnClickIntro clears it.
		if(showCombinedTut) {
			GameManager.isTutorial = true;
            GameManager.tutId = "Combined";
		}
        GameManager.gameType = gameType;
        GameManager.versusGameIndex = 1;
        GameManager.mapId = mapId;
        GameManager.char0Id = char0Id;
        GameManager.char1Id = char1Id;
        blocker.SetActive(true);
        if (formSettings.isOpened) {
            formSettings.Close();
        }
		
		foreach (UITweener t in startGameTweens) {
			t.PlayForward();
		}

        twnPos_topCover.PlayReverse();
        ShowButtonBack(false);
        if (isBtnLotteryShown) {
            ShowBtnLottery(false);
        }

        // Showing the closing gate is the last step. The game scene is loaded later, from
        // OnAnimStartComplete.
        twnPos_CloseGate.gameObject.SetActive(true);
    }
    
	/// <summary>
	/// Starts loading scene 2 and plays the gate smoke.
	/// </summary>
	public void OnAnimStartComplete() {
        StartCoroutine(LoadGame(2));
        OnCloseGateComplete();
    }

    public GameObject innerZone;

    /// <summary>
    /// Activation is held so the scene switches only after the loader fills and the emblem
    /// finishes. Update uses async being non-null to drive the loader.
    /// </summary>
    private IEnumerator LoadGame(int index) {
        async = SceneManager.LoadSceneAsync(index);
        async.allowSceneActivation = false;
        yield return async;
    }

    public void ReloadScene() {
        SceneManager.LoadScene(1);
    }

    /// <summary>
    /// Zooms back to the whole canvas and points the currency properties back at the first labels;
    /// each setter repaints its label. The menu is expanded only on tab 0 with the main menu shown.
    /// Otherwise the back button stays visible.
    /// </summary>
    public void BackToMainScreen() {
        ZoomTo(mainRectT, 0.2f);
		if(formGalaxy.selectedTabIndex != 2) {
			formGalaxy.ShowBtnTeam (true);
		}
        ShowChars(true);
        txtGold = txtGolds[0];
        txtRep = txtReps[0];
		txtDiamond = txtDiamonds[0];
		ShowBtnRep(false);
        ShowButtonGift(true);
        if (sTooltip.isOpened) {
            sTooltip.Hide();
        }
        

        if (formGalaxy.selectedTabIndex == 0 && isMainMenuShown) {
            ExpandAll();

            ShowButtonBack(false);
        } else {
            DebugManager.Log("SHOW BUTTON BACK");
            ShowButtonBack(true);
        }
        
        formGalaxy.OnFocused();
    }

    private AsyncOperation async;

    /// <summary>
    /// True from the start of OpenGate until OnFinishedOpenGate. It holds back zooms and the
    /// lottery button.
    /// </summary>
    public bool isOpeningGate;

    public TweenPosition twnPos_CloseGate;

    public static bool isReturningFromIngame = false;

	TweenPosition twnPos_OpenGate;
    /// <summary>
    /// Seconds to wait before the gate opens, and the loader fill per real-time second.
    /// </summary>
    float delayBeforeOpenGate = 0.7f;
    float maxLoadSpeed = 2;

	public ParticleSystem[] particles_closeGateSmoke;
	public List<FormBase> formStack;

    /// <summary>
    /// Takes focus from the current top form, or from the galaxy when the stack is empty. A form
    /// already in the stack is removed first so it appears only once. RemoveFromFormStack refocuses
    /// whatever is then on top, so the previous top gets OnFocused before the new form is pushed
    /// and focused.
    /// </summary>
    public void AddToFormStack(FormBase form) {
        if (formStack.Count > 0) {
            formStack[formStack.Count - 1].OnUnfocused();
        } else {
            instance.formGalaxy.OnUnfocused();
        }
        RemoveFromFormStack(form);
        formStack.Add(form);
        lastFormName = formStack[formStack.Count - 1].name;
        formStack[formStack.Count - 1].OnFocused();
    }

    /// <summary>
    /// Static name of the top form, null when the stack is empty. Start reads it after a match to
    /// reopen that screen.
    /// </summary>
    public static string lastFormName;

    /// <summary>
    /// After a removal the new top form is refocused, and the back button is hidden if that form
    /// asks for it. When the stack empties, the galaxy is not refocused here.
    /// </summary>
    public void RemoveFromFormStack(FormBase form) {
        if (formStack.Contains(form)) {
            formStack.Remove(form);
        }
        if (formStack.Count > 0) {
            lastFormName = formStack[formStack.Count - 1].name;
            formStack[formStack.Count - 1].OnFocused();
            if (formStack[formStack.Count - 1].requireBackButtonHidden) {
                ShowButtonBack(false);
            }
        } else {
            lastFormName = null;
        }
    }

	/// <summary>
	/// Coroutine started from Start. isGateClosed is cleared when the opening tween starts, but
	/// isOpeningGate stays true until OnFinishedOpenGate.
	/// </summary>
	public IEnumerator OpenGate() {
		isOpeningGate = true;
    	if (formSettings.isOpened) {
			formSettings.Close();
		}
		if(isBtnGoldShown) {
			ShowBtnGold(true);
		}
        twnPos_CloseGate.enabled = false;
		twnPos_OpenGate.ResetToBeginning();
        yield return new WaitForSeconds(delayBeforeOpenGate);
		twnPos_OpenGate.PlayForward();
        isGateClosed = false;
        twnPos_topCover.PlayForward();
        AudioManager.instance.OnOpenGate ();
    }

    public bool isGateClosed;

    public PopUpVersus popupVersus;
	public FormSelectHeroLite formSelectHeroLite;

    /// <summary>
    /// isOpeningGate is cleared before ShowBtnLottery is called, because that method will not show
    /// the button while the gate is still opening.
    /// </summary>
    public void OnFinishedOpenGate() {
		twnPos_OpenGate.gameObject.SetActive(false);
        isOpeningGate = false;
        if (formStack.Count == 0 && formGalaxy.selectedTabIndex == 0) {
            foreach (ParticleSystem ps in startGameDisableParticles) {
                ps.Play();
            }
			btnGift.twnAlpha_btn.PlayForward();
            ShowBtnLottery(true);
        }
		// At most one announcement opens here, in this order: hero slot, boss weakened, boss
		// debuffed, item slot, system unlock, level up, update notice. Close handlers go on to
		// some of the later ones.
		if(newHeroSlotIndex >= 0) {
			popUpMisc.ShowPopUp("HERO SLOT UNLOCKED", "Congratulations! A new hero slot has been unlocked.", OnCloseHeroSlotUnlock, false, 1, new Vector2(0, 0), true);
			newHeroSlotIndex = -1;
		}
        else if (!string.IsNullOrEmpty(systemBossWeakened)) {
            ShowBossWeakened();
        }
        else if (!string.IsNullOrEmpty(systemBossDebuffed)) {
            ShowBossDebuffed();
        }
        else if (newItemSlotIndex >= 0) {
            ShowItemSlotUnlock();
        }
        else if (!string.IsNullOrEmpty(newSystemUnlockId)) {
            ShowSystemUnlock();
        }
        else if (!string.IsNullOrEmpty(leveledUpHeroId)) {
            ShowLevelUpMessage();
        }
		else if(ConfigManager.isQueuedV20Message) {
			ConfigManager.isQueuedV20Message = false;
			popUpMisc.ShowPopUp("SHADOW BATTLE 2.0", "Congratulations! You have successfully updated to version 2.0. Your upgrades have been <color=yellow>refunded</color>.", null);
		}
        InputManager.isKeysEnabled = true;
    }

    /// <summary>
    /// After the hero-slot popup, shows weakened, debuffed or system unlock, if any is still
    /// queued.
    /// </summary>
    private void OnCloseHeroSlotUnlock(bool answer)
    {
        if (!string.IsNullOrEmpty(systemBossWeakened)) {
            ShowBossWeakened();
        }
        else if (!string.IsNullOrEmpty(systemBossDebuffed)) {
            ShowBossDebuffed();
        }
        else if (!string.IsNullOrEmpty(newSystemUnlockId)) {
            ShowSystemUnlock();
        }
    }

    /// <summary>
    /// Close handler for both boss popups. It goes on to an item-slot unlock, else to a system
    /// unlock.
    /// </summary>
    public void OnCloseBossWeaken(bool answ) {
        if (newItemSlotIndex >= 0) {
            ShowItemSlotUnlock();
        }
        else if (!string.IsNullOrEmpty(newSystemUnlockId)) {
            ShowSystemUnlock();
        }
    }

	private void OnCloseItemSlotUnlock(bool answer)
	{
		if (!string.IsNullOrEmpty(newSystemUnlockId))
		{
			ShowSystemUnlock();
		}
	}
	
	/// <summary>
	/// The index is reset so the unlock is only announced once.
	/// </summary>
	public void ShowItemSlotUnlock() {
		popUpMisc.ShowPopUp("ITEM SLOT UNLOCKED", "Congratulations! A <color=yellow>new item slot</color> has been unlocked.", OnCloseItemSlotUnlock, false, 1, new Vector2(0, 0), true);
		newItemSlotIndex = -1;
	}

	/// <summary>
	/// Clears the queued id. The survey may open too, if it has not been shown and surveys are left
	/// in the save.
	/// </summary>
	public void ShowSystemUnlock() {
		popUpMisc.ShowPopUp("NEW STAR SYSTEM UNLOCKED", "Congratulations! Star system <color=yellow>" + newSystemUnlockId + "</color> has been unlocked.", null);
        newSystemUnlockId = null;
        if (!shownSurvey && ConfigManager.DATA_GAMESAVE["surveysLeft"].ToInt() > 0) {
            popUpSurvey.Open();
        }
    }

    public void ShowBossWeakened() {
        popUpMisc.ShowPopUp("BOSS WEAKENED", "System <color=yellow>" + systemBossWeakened + "</color>'s boss is weakened.\nAttack now!", OnCloseBossWeaken, true, 1, new Vector2(0, 0), true);
        systemBossWeakened = null;
    }

    public void ShowBossDebuffed() {
        popUpMisc.ShowPopUp("BOSS WEAKENED", "System <color=yellow>" + systemBossDebuffed + "</color>'s boss is debuffed.", OnCloseBossWeaken, true, 1, new Vector2(0, 0), true);
        systemBossDebuffed = null;
    }

    /// <summary>
    /// Queued announcement names; null or empty means nothing is waiting to be shown.
    /// </summary>
    public static string systemBossDebuffed;

    public static string systemBossWeakened;

    public static string newSystemUnlockId;

    public void OnClickFormGold() {
        formGold.Open();
    }

    public void OnClickFormDiamond() {
        formDiamond.Open();
    }

    /// <summary>
    /// Restarts all three ring tweens from the start on each press.
    /// </summary>
    public void PlayBtnStartRing() {
        twnAlpha_btnStartRing.PlayFromStart();
        twnScale_btnStartRing.PlayFromStart();
        twnAlpha_btnStartAdd.PlayFromStart();
    }

    /// <summary>
    /// Making the button non-interactive stops it being clicked while the hide tween is still
    /// playing.
    /// </summary>
    public void ShowButtonBack (bool isShown = true) {
		if(isShown) {
			twnButtonBack.PlayForward();
			twnButtonBack.GetComponent<Button>().interactable = true;
		} else {
			twnButtonBack.PlayReverse();
			twnButtonBack.GetComponent<Button>().interactable = false;
		}
	}

	/// <summary>
	/// Sends the on-screen back button through the same Escape path as the keyboard.
	/// </summary>
	public void OnClickButtonBack() {
		InputManager.instance.ProcessKey(KeyCode.Escape);
	}

    public void ShowChars(bool isShown) {
        if (isShown) {
            Utils.PlayTweens(twnChangeChar, false, true, false);
        } else {
            Utils.PlayTweens(twnChangeChar, false, false, false);
        }
    }

    /// <summary>
    /// Turns the value into a compact string and writes it to every gold label. It then refreshes
    /// diamonds as well.
    /// </summary>
    public void RefreshGold ()
    {
        float val = ConfigManager.DATA_GAMESAVE["gold"].ToFloat();
        string rounded = Utils.GetCompactNumber(val);
        for(int i = 0; i < txtGolds.Length; i++) {
			txtGolds[i].text = rounded;
        }
		RefreshDiamond();
	}

	public void RefreshDiamond ()
	{
        // This assignment goes through the property setter, which runs RefreshDiamond again. That
        // nested call finds the field set, so the labels are written twice but the calls end
        // there.
        if (txtDiamond == null) txtDiamond = txtDiamonds[0];
		float val = ConfigManager.DATA_GAMESAVE["diamond"].ToFloat();
        string rounded = Utils.GetCompactNumber(val);
        for (int i = 0; i < txtDiamonds.Length; i++) {
			txtDiamonds[i].text = rounded;
        }
    }

    /// <summary>
    /// Refreshs the energy UI.
    /// </summary>
    public void RefreshEnergy() {
        // The old value is read from the label's text before the slash, e.g. "12/30" gives 12.
        float oldValue = float.Parse(txtEnergy.text.Split(new char[] { '/' })[0]);
        float newValue = ConfigManager.currentEnergy;
        // If the whole-number part is unchanged, only the text is rewritten, which also shows a
        // new maximum.
        if (Mathf.FloorToInt(oldValue) == Mathf.Floor(newValue)) {
			txtEnergy.text = (Mathf.FloorToInt (newValue)) + "/" + ConfigManager.maxEnergy;
			return;
		}
		// Otherwise the fill bar moves from old/max to new/max in 0.5 s. For example, 12 to 15 of
		// 30 moves it from 0.4 to 0.5.
		if (oldValue != newValue) {
			txtEnergy.text = (Mathf.FloorToInt (newValue)) + "/" + ConfigManager.maxEnergy;
			TweenFillU tween = txtEnergy.transform.parent.Find ("BG/Fill").GetComponent<TweenFillU> ();
			tween.from = oldValue / ConfigManager.maxEnergy;
			tween.to = newValue / ConfigManager.maxEnergy;
			tween.duration = 0.5f;
			tween.PlayFromStart();
		} 
    }

    public void RefreshRep ()
    {
        float val = ConfigManager.DATA_GAMESAVE["rep"].ToFloat();
        string rounded = Utils.GetCompactNumber(val);
        for (int i = 0; i < txtReps.Length; i++) {
            txtReps[i].text = rounded;
        }
    }

    #endregion

    /// <summary>
    /// Static shortcut; needs the instance set in Awake.
    /// </summary>
    public static void ShowPopUp(string title, string desc, System.Action<bool> callback) {
        instance.popUpMisc.ShowPopUp(title, desc, callback);
    }

    public void EnableStartButton ()
    {
        twnAlpha_btnStart.PlayForward();
        twnColor_btnStartText.PlayForward();
        btnStart.interactable = true;
    }

    public void DisableStartButton ()
    {
        twnAlpha_btnStart.PlayReverse();
        twnColor_btnStartText.PlayReverse();
        btnStart.interactable = false;
    }

    public void OpenFormVersus ()
    {
        formVersus.Open();
    }

    public void OnClickBtnGift()
    {
        formGift.Open();
    }

    public void ShowButtonGift(bool isShown)
    {
        if (isShown)
        {
            btnGift.gameObject.SetActive(true);
            btnGift.twnAlpha_btn.PlayForward();
        }
        else
        {
            btnGift.twnAlpha_btn.PlayReverse();
        }
    }

    /// <summary>
    /// Turns off both keyboard handling and the UI EventSystem, so pointer input to the UI stops as
    /// well.
    /// </summary>
    public void DisableKeys(bool isDisabled) {
        InputManager.isKeysEnabled = !isDisabled;
        eventSystem.enabled = !isDisabled;
    }

    public Transform listEnemy;

    /// <summary>
    /// Rebuilds the story enemy list, one button per story hero. The label counts down, so index 0
    /// shows the hero count and the last index shows 1, matching the story stage running down to 0.
    /// </summary>
    public void InitStoryEnemyBtns() {
        
		GameObject go = Resources.Load("Prefabs/GUI/StoryEnemyButton") as GameObject;
		
		NGUITools.DestroyChildren(listEnemy);
        
        formStory.buttons = new StoryBtnEnemy[ConfigManager.currentHeroIds.Length];

        for (int i = 0; i < ConfigManager.currentHeroIds.Length; i++) {
			StoryBtnEnemy da_button = Instantiate(go).GetComponent<StoryBtnEnemy>();
			
			da_button.imgAvatar.sprite = Resources.Load<Sprite>("Prefabs/GUI/Avatar/Square/" + ConfigManager.currentHeroIds[i]);
            da_button.txtNumber.text = (ConfigManager.currentHeroIds.Length - i).ToString();

			da_button.transform.SetParent(listEnemy);
            da_button.transform.ZeroToParent(true, true, true);

			formStory.buttons[i] = da_button;
			// Copied per pass so each click handler keeps its own index and does not share the
			// loop variable.
			int tempI = i;
			da_button.btn.onClick.AddListener(()=> {
				formStory.OnClickButton(tempI);
			});
        }
    }

    public void OnClickInviteFB() {
        BF.InviteFB();
    }

    public void OnClickAchievement() {
        formAchievement.Open();
    }

    public void OnClickLeaderboard() {
        PlayGamesPlatform.Instance.ShowLeaderboardUI();
    }

    public void ShowBtnTraining(bool isShown) {
        if (isShown)
        {
            twnPos_btnTraining.transform.parent.gameObject.SetActive(true);
            twnPos_btnTraining.PlayForward();
        }
        else
        {
            twnPos_btnTraining.PlayReverse();
        }
    }

    /// <summary>
    /// The parent is deactivated only if the tween ended away from y 0. A finish at 0 leaves it
    /// active.
    /// </summary>
    public void OnFinish_twnPos_btnTraining() {
        if (twnPos_btnTraining.rectTransform().anchoredPosition.y != 0) {
            twnPos_btnTraining.transform.parent.gameObject.SetActive(false);
        }
    }

    public void OnClickLottery() {
        formLottery.Open();
    }

	/// <summary>
	/// Deactivates only if the button is still marked hidden, so a show asked for during the
	/// closing tween is not undone. The three handlers below work the same way.
	/// </summary>
	public void OnFinishClosingButtonDiamond() {
		if (!isBtnDiamondShown) {
			twnPos_btnDiamond.gameObject.SetActive(false);
		}
	}

	public void OnFinishClosingButtonEnergy() {
		if (!isBtnEnergyShown) {
			twnPos_btnEnergy.gameObject.SetActive(false);
		}
	}

	public void OnFinishClosingButtonGold() {
		if (!isBtnGoldShown) {
			twnPos_btnGold.gameObject.SetActive(false);
		}
	}

	public void OnFinishClosingButtonRep() {
		if (!isBtnRepShown) {
			twnPos_btnRep.gameObject.SetActive(false);
		}
	}

	public void OnClickEnergy() {
        popUpEnergy.Open();
    }

    public void OnClickHelp() {
        popUpHelp.Open();
    }

    public void ShowSimpleTooltip(string str, Vector3 pos = default(Vector3), Transform attachObject = null, bool isAutoHide = false, 
		float lifeTime = -1, int alignType = 0, System.Action onHide = null, Vector3 posOffset = default(Vector3)) {
        sTooltip.Show(str, pos, attachObject, isAutoHide, lifeTime, alignType, onHide, posOffset);
    }


    public void OnClickBtnRep() {
        popUpMisc.ShowPopUp("REPUTATION", "Reputation Point (REP) is earned each time you win a game. It is used for Upgrading stats.", null, false, 1, new Vector2(0, 0), true);
    }

    public void OnClickBtnReset() {
        popUpMisc.ShowPopUp("RESET ALL", "This will <color=yellow>delete your current progress</color> and start a new game, do you want to proceed?", OnAnswerResetAll);
    }

    /// <summary>
    /// Progress is deleted only on a yes.
    /// </summary>
    private void OnAnswerResetAll(bool answer) {
        if(answer)
            ConfigManager.ResetAll();
    }

    public void OnClickUnlockAll() {
        ConfigManager.UnlockAll();
    }

    public void OnClickBtnGalaxy() {
        ShowMainMenu(false);
    }

	public GameObject btnIntro;

    public Color colorMaxStat;

	public TweenScale twnScale_showGalaxy;
    public TweenPosition twnPos_showGalaxy;
    public bool isMainMenuShown = true;
    /// <summary>
    /// The two branches mirror each other. Showing expands the menu, hides the back button and
    /// inner galaxy, and sets zoom level 0. Hiding collapses the menu but keeps the team button,
    /// shows the back button, makes the inner galaxy clickable and sets zoom level 1.
    /// </summary>
    public void ShowMainMenu(bool isShown) {
        isMainMenuShown = isShown;
        if (isShown) {
            ExpandAll();
			formGalaxy.ShowBtnTeam(true);
            ShowButtonBack(false);
			formGalaxy.twnAlpha_GalaxyInner.PlayReverse();
            formGalaxy.cg_GalaxyInner.blocksRaycasts = false;
			sTooltip.Hide();
            twnPos_showGalaxy.PlayReverse();
			twnScale_showGalaxy.PlayReverse();
            SetGalaxyZoomLevel(0);
            twnAlpha_StarGlow.PlayReverse();
            formGalaxy.ShowSystemnPanel(false);
		} else {
            CollapseAll(false);
            ShowButtonBack(true);
			formGalaxy.twnAlpha_GalaxyInner.PlayForward();
            formGalaxy.cg_GalaxyInner.blocksRaycasts = true;
			formGalaxy.ShowSystemTooltip(formGalaxy.selectedSystemIndex);
            twnPos_showGalaxy.PlayForward();
			twnScale_showGalaxy.PlayForward();
            SetGalaxyZoomLevel(1);
            twnAlpha_StarGlow.PlayForward();
            formGalaxy.ShowSystemnPanel(true);
        }
    }

    /// <summary>
    /// Tweens the galaxy background from its current scale to 1, 1.1 or 1.2 for levels 0, 1 and 2.
    /// Any other level keeps the previous target but still replays the tween.
    /// </summary>
    public void SetGalaxyZoomLevel(int level) {
        twnScale_showGalaxy_bg.from = twnScale_showGalaxy_bg.transform.localScale;
        switch (level) {
            case 0:
                twnScale_showGalaxy_bg.to = 1 * Vector3.one;
                break;
            case 1:
                twnScale_showGalaxy_bg.to = 1.1f * Vector3.one;
                break;
            case 2:
                twnScale_showGalaxy_bg.to = 1.2f * Vector3.one;
                break;
        }
        twnScale_showGalaxy_bg.PlayFromStart();
    }

	public static string leveledUpHeroId = null;
    /// <summary>
    /// Uses the hero's name in capitals and a pronoun from its isFemale flag. It then clears the id
    /// and may open the survey, with a 50% chance, if it has not been shown and surveys are left.
    /// </summary>
    public void ShowLevelUpMessage() {
        popUpMisc.ShowPopUp("LEVEL UP", "Congratulations, <color=yellow>" + ConfigManager.CONFIG_CHARACTERS[leveledUpHeroId]["name"].ToString().ToUpper() + "</color> has leveled up!" +
            "\n<size=52><i>" + ((ConfigManager.CONFIG_CHARACTERS[leveledUpHeroId]["isFemale"].ToBool() ? "Her" : "His") +
            " <color=#00ffff>Health</color>, <color=#00ffff>Melee</color> and <color=#00ffff>Spell</color> are greatly improved.</i></size>"), null, true);
        leveledUpHeroId = null;
        if (!shownSurvey && UnityEngine.Random.value > 0.5f && ConfigManager.DATA_GAMESAVE["surveysLeft"].ToInt() > 0) {
            popUpSurvey.Open();
        }
    }

    /// <summary>
    /// Starts the intro as training without the combined tutorial, from intro map 0.
    /// </summary>
    public void OnClickIntro() {
		showCombinedTut = false;
        GameManager.mapId = "Training";
        GameManager.currentIntroMapIndex = 0;
        OnCollapsedAll();
    }

    public bool shownSurvey;
    public PopUpSurvey popUpSurvey;
    public CanvasGroup cgMain;

    public bool isFormLocked;
    public PopUpMisc popUpMiscTop;

    public void OnClickDebugRemoveVideoAdsCD()
    {
        ConfigManager.RemoveAllVideoAdsCooldown();
    }

    /// <summary>
    /// Set in Awake from maxOrtSize and the canvas height.
    /// </summary>
    public static float ortSizeOnHeight;

    public static float maxOrtSize = 540;

    public AudioClip acBGM_standard;
    public FormGalaxy formGalaxy;

    /// <summary>
    /// −1 means no unlock is waiting to be announced.
    /// </summary>
    public static int newHeroSlotIndex = -1, newItemSlotIndex = -1;

    public bool isAllCollapsed;
    public Canvas canvasScreen;

    static Dictionary<string, int> avm;

    public PopUpHelp popUpHelp;

	public CanvasScaler csScreen;
}
