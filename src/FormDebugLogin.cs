/*
 * Debug login pop-up. The typed id and password go to ConfigManager.DebugLogin, and its result is
 * saved under "debugLogin". That result then refreshes the debug login state and shows or hides
 * the FPS display and debug container.
 */
using UnityEngine;
using UnityEngine.UI;
using LitJson;

public class FormDebugLogin : PopUpBase
{
    public UnityEngine.UI.Image imgCyribex;

    public ParticleSystem psMolangWelcome;

    public AudioClip acCyribexBGM;
    public AudioClip acMolangWelcome;

    public InputField inputId;
    public InputField inputPwd;

    public Text txtMessage;

    public TweenAlpha twnAlpha_message;

    public override void OnClickYes()
    {
        // STEP 1: CHECK ID & PASSWORD
        int id = ConfigManager.DebugLogin(inputId.text, inputPwd.text);

        // A result above -1 is an index into ConfigManager.debugIds. The pop-up closes and a
        // welcome is shown, with index 2 getting its own message, sound and particles.
        if (id > -1)
        {
            Close();

            // STEP 2: LOGIN
            if (id == 2)
            {
                GUIManager.instance.popUpMisc.ShowPopUp("<color=#d386ff>OYYY <3</color>", "\n<size=65>Welcome back, "
                    + "<color=#f762fc>" 
                    + ConfigManager.debugIds[id].ToUpper()
                    + "</color>!</size>");

                AudioManager.instance.Play(acMolangWelcome);

                psMolangWelcome.Play(true);
            }
            else
            {
                GUIManager.instance.popUpMisc.ShowPopUp("LOGGED IN", "You have logged in as: <color=yellow>" + ConfigManager.debugIds[id].ToUpper() + "</color>");
            }

            txtMessage.text = string.Empty;

            // STEP 3: SET LOGGED-IN
            ConfigManager.DATA_GAMESAVE["debugLogin"] = id;
            ConfigManager.SaveGame();
        }
        else
        {
            // On failure the message fades in again from the start, and -1 is saved so any earlier
            // debug login is cleared.
            txtMessage.text = "INVALID";
            twnAlpha_message.PlayFromStart();

            // STEP 4: REMOVE LOGGED-IN
            ConfigManager.DATA_GAMESAVE["debugLogin"] = -1;
            ConfigManager.SaveGame();
        }

        // STEP 5: REFRESH DEBUG LOGIN
        ConfigManager.RefreshLoginDebug();
        GUIManager.instance.RefreshLoginDebug();

        // Visibility follows isLoggedInDebug after the refresh, not the result of this attempt
        // directly.
        if(ConfigManager.isLoggedInDebug)
        {
            GUIManager.instance.fpsDisplay.gameObject.SetActive(true);
            GUIManager.instance.debugContainer.SetActive(true);
        }
        else
        {
            GUIManager.instance.fpsDisplay.gameObject.SetActive(false);
            GUIManager.instance.debugContainer.SetActive(false);
        }
    }
}
