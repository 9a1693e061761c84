/*
 * Runs the fight mode menu and sends the player to galaxy, versus or arena play. OnEnable sets the
 * lock overlays for versus (locks[2]) and arena (locks[0]) and replays the entry tweens. The open
 * methods check whether those overlays are active instead of re-reading the unlock flags, so they
 * depend on OnEnable having run first. Galaxy routing is decided by the saved game data.
 */
using UnityEngine;

public class FormFight : FormBase2
{
    public TweenAlpha[] listTweenAlpha;
    public TweenPosition[] listTweenPosition;
    public GameObject[] locks;

    static FormFight _instance = null;
    public static FormFight instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = EvneLin.Utils.FindSceneObjectsOfTypeAll<FormFight>()[0];
            }
            return _instance;
        }
    }

    public void OpenFormGalaxy2()
    {
        AnalyticManager.Instance.ReportEvent(AREventName.PLAY_GALAXY);

		// Routing runs in this order. A saved current planet is resumed. If TERRA II has no boss
		// kills, it becomes the current planet and the game lands there. If TERRA's final boss is
		// still alive, the planet view opens. Otherwise the chapter list opens.
		if (ConfigManager.DATA_GAMESAVE["currentPlanet"].ToString () != string.Empty)
			ChangeForm (FormLanding.instance);
		else if (ConfigManager.DATA_GAMESAVE["galaxy"]["TERRA"]["planets"]["TERRA II"]["bossKills"].ToInt () == 0) {
			ConfigManager.DATA_GAMESAVE ["currentPlanet"] = "TERRA II";
			ConfigManager.DATA_GAMESAVE ["currentStarSystem"] = "TERRA";
			ChangeForm (FormLanding.instance);
		}
		else if (!ConfigManager.DATA_GAMESAVE ["galaxy"] ["TERRA"] ["finalBossKilled"].ToBool ())
        {
            // Selects chapter 0 before the planet view opens.
            FormChapter.idChapterSelect = 0;
			ChangeForm (FormPlanet.instance);
		}
        else
        {
            ChangeForm(FormChapter.instance);
        }
    }

    public void OpenFormVersus()
    {
        // Uses the overlay state set in OnEnable as the lock check.
        if (locks[2].activeSelf)
        {
            PopUpWarning.instance.Show("LOCKED", "Land on planet \"PYRO III\" to unlock.");
            return;
        }
        AnalyticManager.Instance.ReportEvent(AREventName.PLAY_VERSUS);

		ChangeForm (FormVersus2.instance);
    }

    void OnEnable()
    {
        AnalyticManager.SetScreen(ScreenName.FightModes);

        TutorialManagerGUI.OnFinishAction(TutorialActionGUI.OpenFightScreen);
        TutorialManagerGUI.OnFinishAction(TutorialActionGUI.OpenFightScreen_Boss);
        TutorialManagerGUI.OnFinishAction(TutorialActionGUI.OpenFightScreen_2ndSystem);


        // The lock shows only when versus is locked, there is no debug login and the build is not
        // WebGL. Any one of those conditions hides it, so a WebGL build never shows it.
        locks[2].SetActive(!ConfigManager.isVersusUnlocked && !ConfigManager.isLoggedInDebug && Application.platform != RuntimePlatform.WebGLPlayer);
        // The arena lock follows the same three-part rule.
        if (!ConfigManager.isArenaUnlocked && !ConfigManager.isLoggedInDebug && Application.platform != RuntimePlatform.WebGLPlayer)
        {
            locks[0].SetActive(true);
        }
        else
        {
            locks[0].SetActive(false);
        }

        for (int i = 0; i < listTweenAlpha.Length; i++)
        {
            listTweenAlpha[i].PlayFromStart();
        }
        for (int i = 0; i < listTweenPosition.Length; i++)
        {
            listTweenPosition[i].PlayFromStart();
        }
        TutorialManagerGUI.instance.HandleEvent(TutEventConGUI.Open_FightScreen);
    }

    public void OpenFormArena2()
    {
        // Checks run in order: lock, then internet, then login. Only a player who passes all three
        // reaches the arena.
        if (locks[0].activeSelf)
        {
            PopUpWarning.instance.Show("LOCKED", "Land on planet \"PYRO I\" to unlock.");
            return;
        }
        else if (!ConfigManager.hasInternet)
        {
            PopUpWarning.instance.Show("INTERNET CONNECTION REQUIRED", "Internet connection is required for playing this mode.");
            return;
        }
        AnalyticManager.Instance.ReportEvent(AREventName.PLAY_ARENA);
        // With no FirebaseMP user, the login popup opens instead of the arena.
        if (FirebaseMP.myUser != null)
        {
            ChangeForm(FormFightArena.instance);
        }
        else
        {
            PopUpLoginFB.instance.Open();
        }
    }
}
