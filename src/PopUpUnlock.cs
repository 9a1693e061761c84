/*
 * Runs the hero-unlock popup. Open activates the unlock container before the base opening and
 * starts the shine effect. Close stops the effect and, when the description contains AWAKEN,
 * follows up with a transformation notice in the shared misc popup. The container is hidden again
 * only when closing finishes with the canvas fully transparent.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class PopUpUnlock : PopUpMisc 
{
	public Image[] imgStars;
	public string heroId;
	public GameObject heroUnlockContainer;
	public ParticleSystem effectShiny;
	public GameObject[] heroContainers;

	private float descMaxY = 205;
	private float descMinY = 95;

	public void ShowStars(string heroId)
	{
		float lvl = ConfigManager.GetHeroLevel(heroId);

		for(int i=0;i<imgStars.Length;i++)
		{
			// Stars below the floored level are lit: level 2.7 lights indexes 0 and 1 and leaves
			// the rest off.
			imgStars[i].color = i < Mathf.FloorToInt(lvl) ? GUIManager.instance.formGalaxy.popUpTeam.colorStarOn : GUIManager.instance.formGalaxy.popUpTeam.colorStarOff;
		}
	}

	
	public override void Close()
	{
		base.Close();

		effectShiny.Stop(true);
		
		if(txtDesc.text.Contains("AWAKEN"))
		{
			// The name comes from the heroId field, not from the parameter passed to ShowStars.
			GUIManager.instance.popUpMisc.ShowPopUp("TRANSFORMATION", "Transformation is now enabled for <color=yellow>" +  ConfigManager.CONFIG_CHARACTERS[heroId]["name"].ToString() + "</color>. Double tap (sonic blast) to turn into <color=yellow>true form</color> and unleash special abilities!", null);
		}
	}
	
	public override void Open()
	{
		heroUnlockContainer.gameObject.SetActive(true);

		base.Open();
		
		effectShiny.Play(true);
	}

	public override void OnFinishClose ()
	{
		base.OnFinishClose ();

		if(cnvGrp.alpha == 0 && heroUnlockContainer.activeSelf)
		{
			heroUnlockContainer.SetActive(false);
		}
	}
}
