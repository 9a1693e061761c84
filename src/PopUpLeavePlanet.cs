/*
 * Confirmation popup whose yes button leaves the current planet, closes the popup and navigates
 * back to the planet form.
 */
using EvneLin;
using UnityEngine;
using UnityEngine.UI;

public class PopUpLeavePlanet : PopUpBase2
{
    public Text title;
    public Text info;
    public bool isChangePlanet;

    private static PopUpLeavePlanet _instance;

    public static PopUpLeavePlanet instance
    {
        get
        {
            if (_instance == null) _instance = Utils.FindSceneObjectsOfTypeAll<PopUpLeavePlanet>()[0];
            return _instance;
        }
    }

    public void ButtonYes()
    {
        LeavePlanet();
    }

    public void LeavePlanet()
    {
        title.text = "Leave Planet";
        ConfigManager.LeaveCurrentPlanet();
        Close();
        Debug.Log("LeavePlanet");
        // Set before BackForm so that the back step targets the planet form.
        TopBar.backFormSpec = FormPlanet.instance;
        TopBar.instance.BackForm();
    }
}
