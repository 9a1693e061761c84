using UnityEngine;

public class FormBase : BaseGameObject 
{
    public bool excludedFromStack = false;
    public bool closeOtherForms = false;
    public bool requireBackButton = false;
    public bool requireBackButtonHidden = false;
    public bool requireCollapse = false;
    public bool requireExpandOnClose = false;
    public bool requireCollapseTop = false;
    public FormTab[] formTabs;

    public bool isOpened = false;

    public RectTransform zoomRect;

    public bool isForcingClose = false;

    public bool escapeKeyBack = true;

    private int _selectedTabIndex = -1;
    public int selectedTabIndex
    {
        get 
        {
            return _selectedTabIndex;
        }
        set 
        {
            if (_selectedTabIndex >= 0)
            {
                // STEP 1: CLOSE LAST-SELECTED TAB
                formTabs[_selectedTabIndex].CloseTab();
            }
            
            _selectedTabIndex = value;

            if(_selectedTabIndex >= 0)
            {
                // STEP 2: OPEN NEW-SELECTED TAB
                formTabs[_selectedTabIndex].OpenTab();
            }

            OnSelectNewTab();
        }
    }

    public virtual void OnSelectNewTab()
    {

    }

    public virtual void Open()
    {
        // STEP 1: CHECK WHETHER FORM IS LOCKED
        if (GUIManager.instance != null && GUIManager.instance.isFormLocked)
        {
            return;
        }

        // STEP 2: OPEN FORM
        gameObject.SetActive(true);
        isOpened = true;

        // STEP 3: ADD TO STACK OF OPENED FORMS
        if (GUIManager.instance != null)
        {
            // STEP 3.1: CLOSE OTHER FORMS
            if (closeOtherForms)
            {
                for (int i = GUIManager.instance.formStack.Count - 1; i >= 0; i--)
                {
                    FormBase form = GUIManager.instance.formStack[i];
    
                    form.isForcingClose = true;
                    form.Close();
                    form.isForcingClose = false;
                }
            }

            // STEP 3.2: ADD TO FORM-STACK
            if (excludedFromStack == false)
            {
                GUIManager.instance.AddToFormStack(this);
            }

            // STEP 3.3: SHOW BUTTON BACK (IF NECESSARY)
            if (requireBackButton == true)
            {
                GUIManager.instance.ShowButtonBack(true);
                GUIManager.instance.ShowButtonGift(false);
            }
        }

        if (requireCollapse == true)
        {
            GUIManager.instance.CollapseAll(true);
        }

        // STEP 4: HIDE TOOLTIP (IF ACTIVE)
        if (GUIManager.instance != null && GUIManager.instance.sTooltip.isOpened)
        {
            GUIManager.instance.sTooltip.Hide();
        }
    }

    public virtual void Close()
    {
        // STEP 1: CHECK WHETHER FORM IS LOCKED
        if (GUIManager.instance != null && GUIManager.instance.isFormLocked)
        {
            return;
        }

        // STEP 2: CLOSE FORM
        isOpened = false;

        // STEP 3: REMOVE FROM STACK OF OPENED FORMS
        if (GUIManager.instance != null)
        {
            // STEP 3.1: REMOVE FROM FORM-STACK
            if (excludedFromStack == false)
            {
                GUIManager.instance.RemoveFromFormStack(this);
            }

            // STEP 3.2: ZOOM TO MAIN RECT-TRANSFORM
            if(zoomRect != null && GUIManager.instance.focusedRect == zoomRect)
            {
                GUIManager.instance.ZoomTo(GUIManager.instance.mainRectT, 0.2f);
            }

            // NOTE: IF THIS IS THE LAST CLOSED FORM, RETURN TO MAIN SCREEN
            if (GUIManager.instance.formStack.Count <= 0 || GUIManager.instance.formStack[GUIManager.instance.formStack.Count - 1] == GUIManager.instance.formGalaxy)
            {
                GUIManager.instance.BackToMainScreen();
            }
        }

        // STEP 4: EXPAND BACKGROUND (IF NECESSARY)
        if (requireExpandOnClose == true)
        {
            GUIManager.instance.ExpandAll();
        }
    }

    public override bool ProcessKey(KeyCode key)
    {
        if (enabled == true && key == KeyCode.Escape && escapeKeyBack == true)
        {
            AudioManager.instance.OnButtonClick();
            Close();
            return true;
        }

        return base.ProcessKey(key);
    }

    public virtual void OnFocused()
    {

    }

    public virtual void OnUnfocused()
    {

    }
}
