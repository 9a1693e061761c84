using UnityEngine;
using UnityEngine.UI;
using System;

public class PopUpUnlock : PopUpBase 
{
	public Image[] imgStars;
	public string heroId;
	public GameObject heroUnlockContainer;
	public ParticleSystem effectShiny;
	public GameObject[] heroContainers;
	public Transform container;
	public Action<bool> Answer;
	public Text txtTitle;
	public Text txtDesc;
	public GameObject singleButtonObj;

	private float descMaxY = 205;
	private float descMinY = 95;

	public void ShowStars(string heroId)
	{
		float lvl = ConfigManager.GetHeroLevel(heroId);

		for(int i=0;i<imgStars.Length;i++)
		{
			imgStars[i].color = i < Mathf.FloorToInt(lvl) ? GUIManager.instance.formGalaxy.popUpTeam.colorStarOn : GUIManager.instance.formGalaxy.popUpTeam.colorStarOff;
		}
	}

	
	public override void Close()
	{
		base.Close();

		if(Answer != null && singleButtonObj.activeSelf)
		{
			Answer(false);
		}
		
		effectShiny.Stop(true);
		
		if(txtDesc.text.Contains("AWAKEN"))
		{
			GUIManager.instance.popUpMisc.ShowPopUp("TRANSFORMATION", "Transformation is now enabled for <color=yellow>" +  ConfigManager.CONFIG_CHARACTERS[heroId]["name"].ToString() + "</color>. Double tap (sonic blast) to turn into <color=yellow>true form</color> and unleash special abilities!", null);
		}
	}
	
	public override void Open()
	{
		heroUnlockContainer.gameObject.SetActive(true);

		base.Open();
		
		effectShiny.Play(true);
	}

	void OnDisable()
	{
		Answer = null;
	}
	
	public void ShowPopUp(string title, string desc, Action<bool> callback, bool centerized = false, float zoom = 1, Vector2 pos = default(Vector2), bool forceOneButton = false)
	{
		if(!string.IsNullOrEmpty(title))
		{
			txtTitle.text = title;
		}
		else
		{
			txtTitle.text = string.Empty;
		}

		txtDesc.text = desc;

		Answer = callback;

		if(callback == null || forceOneButton)
		{
			singleButtonObj.SetActive(true);
		}
		else
		{
			singleButtonObj.SetActive(false);
		}

		if(centerized)
		{
			txtDesc.alignment = TextAnchor.UpperCenter;
		}
		else
		{
			txtDesc.alignment = TextAnchor.UpperLeft;
		}

		transform.localScale = Vector3.one * zoom;
		
		if(pos != default(Vector2))
		{
			container.position = new Vector3(pos.x, pos.y, transform.position.z);
		}
		else
		{
			container.localPosition = Vector3.zero;
		}

		Open();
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
