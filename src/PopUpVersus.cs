/*
 * Popup whose confirm saves the game and then opens the versus form; its other overrides only
 * defer to PopUpBase.
 */
using UnityEngine;
using UnityEngine.UI;

public class PopUpVersus : PopUpBase 
{
	public Text txtDesc;

	public override void Close()
	{
		base.Close();
	}
	
	public override void Open()
	{
		base.Open();
	}

	public override void OnClickYes()
	{
		base.OnClickYes();

		ConfigManager.SaveGame();
		GUIManager.instance.OpenFormVersus();
	}

	public override void OnClickNo ()
	{
		base.OnClickNo ();
	}

	void OnDisable()
	{
	}
}
