/*
 * Pop-up whose OK handler does nothing but close it.
 */
using UnityEngine;
using LitJson;

public class PopUpAvatarChange : PopUpBase2
{

    public PopUpAvatarChange() { }

    public void OnClickToOk()
    {
        Close();
    }
}
