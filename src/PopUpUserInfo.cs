using UnityEngine;
using UnityEngine.UI;

// The player's profile pop-up: the name shown, and its tabs (0 the profile, 1 choosing an avatar, 2 renaming).
// isChangeAvatar remembers that the avatar tab was asked for before signing in.
public class PopUpUserInfo : PopUpBase2
{
    public Text textUserName;
    public InputField inputRename;
    public bool isChangeAvatar;

    static PopUpUserInfo _instance;
    public static PopUpUserInfo instance
    {
        get
        {
            if (_instance == null)
                _instance = EvneLin.Utils.FindSceneObjectsOfTypeAll<PopUpUserInfo>()[0];
            return _instance;
        }
    }

    void ShowTab(int index)
    {
        for (int i = 0; i < tabObject.Length; i++)
            tabObject[i].SetActive(i == index);
        tabOpen = index + 1;
    }

    public void OpenTabChangeAvatar()
    {
        isChangeAvatar = false;
        ShowTab(1);
    }

    public void OpenPopupRename()
    {
        ShowTab(2);
        inputRename.text = FirebaseMP.myUser != null ? FirebaseMP.myUser.name : ConfigManager.DATA_GAMESAVE["nameAccount"].ToString();
    }
}
