/*
 * Base class for pop-ups. Opening pushes the pop-up onto GUIManager2's pop-up stack and focuses
 * it. Closing removes it, restores the main-menu buttons once no pop-up remains, reopens a chained
 * backPopUp and rechecks full-screen state.
 */
using UnityEngine;

public class PopUpBase2 : FormBase2
{
    public bool isFullScreen;
    public PopUpBase2 backPopUp;

    protected override void OnFinished_twnAlpha_form()
    {
        base.OnFinished_twnAlpha_form();
        // Full-screen state is rechecked only once the fade has reached full opacity.
        if (this.cg_form.alpha >= 1)
        {
            GUIManager2.CheckFullScreen();
        }
    }

    public override void Open(Callback_onClose onClose = null, params object[] onClose_params)
    {
        base.Open(onClose, onClose_params);
        if (GUIManager2.instance != null)
        {
            GUIManager2.instance.AddToPopUpStack(this);
        }
        OnFocused();
    }

    public override void Close()
    {
        base.Close();
        if (GUIManager2.instance != null)
        {
            GUIManager2.instance.RemoveFromPopUpStack(this);
        }
        OnUnfocused();
        // The stack count is read before backPopUp reopens.
        if (FromMainMenu.instance.gameObject.activeSelf && GUIManager2.instance.popUpStack.Count == 0)
        {
            GUIManager2.instance.buttonBackHome.SetActive(false);
            GUIManager2.instance.buttonUserInfo.SetActive(true);
        }
        // Opened only after this pop-up has left the stack, then cleared so the chain fires once.
        if (backPopUp != null)
        {
            backPopUp.Open();
            backPopUp = null;
        }
        GUIManager2.CheckFullScreen();
    }

    public override void OnFocused()
    {
        base.OnFocused();
    }

    public override void OnUnfocused()
    {
        base.OnUnfocused();
    }
}
