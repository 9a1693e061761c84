/*
 * Signs the player in through Facebook or Google Play Games via FirebaseMP, using the method saved
 * from an earlier success automatically, or otherwise showing a choice tab. After login, a new
 * user gets a name-entry tab, while a returning user's name is copied into the save data and the
 * UI. Both paths then route to the next screen, which is the arena fight form, the user info
 * popup's avatar or rename view, or a pending formToOpen, and then close the popup.
 */
using LitJson;
using EvneLin;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.UI;
using Firebase.Extensions;

public class PopUpLoginFB : PopUpBase2
{
    public InputField inputField;
    public string loginType;
    /// <summary>
    /// Form queued to open after a login started from the main menu; it is opened once and then
    /// cleared.
    /// </summary>
    public static FormBase2 formToOpen;
    private static PopUpLoginFB _instance;

    public static PopUpLoginFB instance
    {
        get
        {
            if (_instance == null) _instance = Utils.FindSceneObjectsOfTypeAll<PopUpLoginFB>()[0];
            return _instance;
        }
    }

    public void OnEnable()
    {
        Debug.Log("???Login");
        // Tab 0 offers the login choice and reappears after a failure; tab 1 is the name entry for
        // a new account.
        tabObject[0].SetActive(false);
        tabObject[1].SetActive(false);
        // Upper bound of the 3 to 18 name rule; ApplyNameAccount checks the lower bound.
        inputField.characterLimit = 18;

        loginType = ConfigManager.DATA_GAMESAVE["loginMethod"].ToString();
        // Any saved value other than fb or gpgs falls through to the manual choice.
        if (loginType == "fb")
        {
            LoginFacebook();
        }
        else if (loginType == "gpgs")
        {
            LoginGoogle();
        }
        else
        {
            tabObject[0].SetActive(true);
        }
    }

    public override bool ProcessKey(KeyCode key)
    {
        return true;
    }

    private void OnFinishLogin(bool isSuccessful, bool isNewUser)
    {
        Debug.Log("ONFINISHLOGIN success:" + isSuccessful + " newUser:" + isNewUser);
        // The overlay shown by LoginFacebook or LoginGoogle is hidden whatever the outcome.
        PopUpLoading.instance.gameObject.SetActive(false);
        if (isSuccessful)
        {
            // Skipped while the test-build object is active, so test builds do not record a method
            // for auto-login.
            if (!SceneLoadingBar.instance.testBuild.activeSelf)
                ConfigManager.DATA_GAMESAVE["loginMethod"] = loginType;
            if (isNewUser)
            {
                tabObject[0].SetActive(false);
                tabObject[1].SetActive(true);
                inputField.text = FirebaseMP.myUser.name;
            }
            else
            {
                ConfigManager.DATA_GAMESAVE["nameAccount"] = FirebaseMP.myUser.name;
                TopBar.instance.textUserName.text = FirebaseMP.myUser.name;
                PopUpUserInfo.instance.textUserName.text = FirebaseMP.myUser.name;
                if (FormFight.instance.gameObject.activeSelf)
                {
                    ChangeForm(FormFightArena.instance);
                }
                else if (PopUpUserInfo.instance.gameObject.activeSelf)
                {
                    if (PopUpUserInfo.instance.isChangeAvatar) PopUpUserInfo.instance.OpenTabChangeAvatar();
                    else
                    {
                        PopUpUserInfo.instance.OpenPopupRename();
                    }
                }
                else if (FromMainMenu.instance.gameObject.activeSelf && !GUIManager2.isFirstLoad && formToOpen != null)
                {
                    formToOpen.Open();
                    formToOpen = null;
                }

                // Only returning users close here; new users stay on the name tab until
                // ApplyNameAccount succeeds.
                Close();
            }
        }
        else
        {
            Debug.Log("COULD NOT LOG IN");
            tabObject[0].SetActive(true);
        }
    }


    public void LoginFacebook()
    {
        FirebaseMP.Login(OnFinishLogin, FirebaseMP.AuthMethod.fb);
        // This is the value OnFinishLogin saves as the login method on success.
        loginType = "fb";
        PopUpLoading.instance.gameObject.SetActive(true);
    }

    public void LoginGoogle()
    {
        FirebaseMP.Login(OnFinishLogin, FirebaseMP.AuthMethod.gpgs);
        loginType = "gpgs";
        PopUpLoading.instance.gameObject.SetActive(true);
    }

    public void ApplyNameAccount()
    {
        // Only the minimum is checked here, because the field's character limit already caps names
        // at 18.
        if (inputField.text.Length < 3)
        {
            PopUpWarning.instance.Show("Error", "Name must be between 3 and 18 characters.", 0);
            return;
        }

        PopUpLoading.instance.gameObject.SetActive(true);
        // Sends the typed name together with the avatar id from the save data.
        FirebaseMP.instance.SetUserNameAva(inputField.text, ConfigManager.DATA_GAMESAVE["avatar"].ToString()).ContinueWithOnMainThread((Task<bool> task) =>
            {
                PopUpLoading.instance.gameObject.SetActive(false);
                // A faulted task or a false result shows a warning and keeps the popup open for
                // another try; IsFaulted is tested first, so Result is not read on a faulted task.
                if (task.IsFaulted || !task.Result)
                {
                    PopUpWarning.instance.Show("Network Error", "Please try again later.", 0);
                    return;
                }
                ConfigManager.DATA_GAMESAVE["nameAccount"] = inputField.text;
                TopBar.instance.textUserName.text = inputField.text;
                PopUpUserInfo.instance.textUserName.text = FirebaseMP.myUser.name;
                if (FormFight.instance.gameObject.activeSelf)
                {
                    ChangeForm(FormFightArena.instance);
                }
                else if (PopUpUserInfo.instance.gameObject.activeSelf)
                {
                    // Only the avatar tab reopens here; this path has nothing like OnFinishLogin's
                    // rename branch.
                    if (PopUpUserInfo.instance.isChangeAvatar) PopUpUserInfo.instance.OpenTabChangeAvatar();
                }
                else if (FromMainMenu.instance.gameObject.activeSelf && !GUIManager2.isFirstLoad && formToOpen != null)
                {
                    formToOpen.Open();
                    formToOpen = null;
                }

                Close();
            }
        );
    }
}
