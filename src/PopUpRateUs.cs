/*
 * Shows a rate prompt a limited number of times, tracked by the saved surveysLeft counter. Open
 * returns early unless surveys remain, all tutorials are done and no tutorial dialog is showing.
 */
using UnityEngine;

public class PopUpRateUs : PopUpBase2
{
    public PopUpRateUs()
    {
    }

    private static PopUpRateUs _instance = null;

    public static PopUpRateUs instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = EvneLin.Utils.FindSceneObjectsOfTypeAll<PopUpRateUs>()[0];
            }
            return _instance;
        }
    }

	public override void Open( Callback_onClose onClose = null, params object[] onClose_params)
	{
        if (ConfigManager.DATA_GAMESAVE["surveysLeft"].ToInt() <= 0 || ConfigManager.isAllTutsDone() == false || (TutorialManagerGUI.instance.dialogBox != null && TutorialManagerGUI.instance.dialogBox.isShown))
            return;

		base.Open( onClose, onClose_params);

        // Each prompt that opens uses up one survey, e.g. surveysLeft 2 becomes 1, and the new
        // count is saved at once.
        ConfigManager.DATA_GAMESAVE["surveysLeft"] = ConfigManager.DATA_GAMESAVE["surveysLeft"].ToInt() - 1;
        ConfigManager.SaveGame();
	}

    public void OnClickRate()
    {
        // Setting the counter to zero makes every later Open return early.
        ConfigManager.DATA_GAMESAVE["surveysLeft"] = 0;
        ConfigManager.SaveGame();
        Application.OpenURL("market://details?id=com.example.app");
        Close();
        PopUpWarning.instance.Show("THANK YOU", "We greatly appreciate your feedback, it is most valuable to us!");
    }
}
