/*
 * A settings popup. Open copies the saved BGM, SFX and HD flags into their toggles, and the toggle
 * handlers apply each change through ConfigManager and store it back. Other buttons open the
 * credits or start a Training game.
 */
using UnityEngine;
using UnityEngine.UI;

public class PopUpSetting : PopUpBase2 {
    public Toggle[] checkbox;
    public Text[] text;
    public Toggle tBGM;
    public Toggle tSFX;
    public Toggle tHD;
	private static PopUpSetting _instance = null;

	public static PopUpSetting instance {
		get { 
			if (_instance == null) {
				// The popup is cached after the first lookup, taking index 0 of the result.
				_instance = EvneLin.Utils.FindSceneObjectsOfTypeAll<PopUpSetting>()[0];
			}
			return _instance;
		}
	}


	public override void Open( Callback_onClose onClose = null, params object[] onClose_params)
	{
		base.Open( onClose, onClose_params);

		tBGM.isOn = ConfigManager.SETTING_BGM;
        Debug.Log("Open_ConfigManager.SETTING_BGM :" + ConfigManager.SETTING_BGM);
		tSFX.isOn = ConfigManager.SETTING_SFX;

        tHD.isOn = ConfigManager.SETTING_HD;
    }

    /// <summary>
    /// checkbox and text are paired by index. If either slot is null, nothing changes.
    /// </summary>
    public  void OnClickToChangeText(int index)
    {
        if (text[index] != null && checkbox[index] != null)
        {
            if (checkbox[index].isOn)
            {              
                this.text[index].text = "On";
                this.text[index].color = new Color(0.50f, 1f, 1f);
            }

            else
            {
                this.text[index].text = "Off";
                this.text[index].color = new Color(0.73f, 0.73f, 0.73f);
            }
            return;
        }
    }
	
	/// <summary>
	/// The setting is applied first, then the flag that Open reads next time is recorded.
	/// </summary>
	public void OnToggleBGM(bool isOn) {
		ConfigManager.SetBGM(isOn);
		ConfigManager.SETTING_BGM = isOn;
        Debug.Log("OnToggleBGM_ConfigManager.SETTING_BGM :" + ConfigManager.SETTING_BGM);
    }

	public void OnToggleSFX(bool isOn)
	{
		ConfigManager.SetSFX(isOn);
		ConfigManager.SETTING_SFX = isOn;
	}

    public void OnToggleHD(bool isOn)
    {
        ConfigManager.SetHD(isOn);
        ConfigManager.SETTING_HD = isOn;
    }
	
	public void OpenPopUpCredits () {
		PopUpCredits.instance.Open();
	}

    public void OpenPopUpTraining()
    {
        // Training and watch start the same Training game and differ only in currentIntroMapIndex:
        // -1 here and 0 below.
        GameManager.currentIntroMapIndex = -1;
        GUIManager2.instance.StartGame(GameType.Training, "Training");
    }

    public void OpenPopUpWatch()
    {
        GameManager.currentIntroMapIndex = 0;
        GUIManager2.instance.StartGame(GameType.Training, "Training");
    }
}
