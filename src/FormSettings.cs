/*
 * Settings panel that animates its decorations in and out along with its own open and close. When
 * opened it syncs the HD, music and sound toggles from ConfigManager, and it applies each toggle
 * change through ConfigManager before storing the new flag.
 */
using UnityEngine;
using UnityEngine.UI;

public class FormSettings : FormBase
{
	public Toggle tHD;
	public Toggle tBGM;
	public Toggle tSFX;

	public RectTransform innerRectT;

	public TweenAlpha twnAlpha_ballG;
	public TweenAlpha twnAlpha_gearG;
	public TweenWidthU twnWidthU_inner;
	public TweenRotation twnRot_gear;


	public override void Open ()
	{
		twnAlpha_ballG.PlayForward();
		twnAlpha_gearG.PlayForward();
		twnWidthU_inner.PlayForward();
		twnRot_gear.PlayForward();
		base.Open ();
		// Toggles are refreshed after base.Open so they show the stored settings each time the
		// panel opens.
		Refresh();
	}

	public void Refresh()
	{
		tHD.isOn = ConfigManager.SETTING_HD;
		tBGM.isOn = ConfigManager.SETTING_BGM;
		tSFX.isOn = ConfigManager.SETTING_SFX;
	}

	public override void Close ()
	{
		twnAlpha_ballG.PlayReverse();
		twnAlpha_gearG.PlayReverse();
		twnWidthU_inner.PlayReverse();
		twnRot_gear.PlayReverse();
		base.Close ();
	}

	/// <summary>
	/// Acts as a single button that closes the panel when open and opens it otherwise.
	/// </summary>
	public void OnClickOpen()
	{
		if (isOpened)
		{
			Close ();
		}
		else
		{
			Open ();
		}
	}

	public void OnToggleBGM(bool isOn)
	{
		ConfigManager.SetBGM(isOn);
		ConfigManager.SETTING_BGM = isOn;
	}
	
	public void OnToggleSFX(bool isOn)
	{
		ConfigManager.SetSFX(isOn);
		ConfigManager.SETTING_SFX = isOn;
	}

	public void OnToggleHD(bool isOn)
	{
		ConfigManager.isRezSet = false;
		ConfigManager.SetHD(isOn);
		ConfigManager.SETTING_HD = isOn;
	}
}
