/*
 * Story-mode enemy picker: a snapping scroller over enemy buttons, where the save's story stage
 * marks which enemies are still ahead. Selecting an enemy at or beyond that stage moves the
 * highlight onto its button, shows its full avatar and enables start, while earlier ones hide the
 * highlight and disable start. The second tab refreshes the stage and jumps the scroller to page
 * 0, then after 0.3 seconds glides it to the current stage.
 */
using System.Collections;
using System.Collections.Generic;
using LitJson;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using UnityEngine.UI;

public class FormStory : FormBase
{
	public TweenScale twnScale_lens;
	public Text txtTitle;
	public TweenPosition twnPos_storySep;
	public Image imgPlayer;
	public ScrollSnapRect ssrChars;
	public AvatarHighlight highlight;
	public TweenAlpha twnAlpha_text;
	public Text txtDesc;

	public TweenAlpha twnAlpha_form;

	public StoryBtnEnemy[] buttons;

	public int selectedMap;

	private int _selectedEnemy = -1;
	public int selectedEnemy
	{
		get { return _selectedEnemy; }
		set
		{
			_selectedEnemy = value;
			if (_selectedEnemy >= 0)
			{
				// With stage 3, indices 0 to 2 are behind the player and only 3 and above can be
				// started; RefreshStage shows the lock image on those same lower indices.
				if (_selectedEnemy >= ConfigManager.DATA_GAMESAVE["story"]["stage"].ToInt())
				{
					if (!highlight.gameObject.activeSelf)
					{
						highlight.gameObject.SetActive(true);
					}
					// The highlight is reparented onto the chosen button and zeroed to it, so it
					// moves with that button as the scroller moves.
					highlight.transform.SetParent(buttons[_selectedEnemy].transform);
					highlight.transform.ZeroToParent();
					highlight.Play();

					GUIManager.instance.twnChangeChar[1].GetComponent<Image>().sprite = Resources.Load<Sprite>("Prefabs/GUI/Avatar/Full/"+ConfigManager.currentHeroIds[_selectedEnemy]);
					GUIManager.instance.twnChangeChar[1].GetComponent<Image>().SetNativeSize();
					GUIManager.instance.twnChangeChar[1].PlayFromStart();

					GUIManager.instance.EnableStartButton();
				}
				else
				{
					highlight.gameObject.SetActive(false);
					GUIManager.instance.twnChangeChar[1].PlayReverse();
					GUIManager.instance.DisableStartButton();
				}
			}
		}
	}

    protected override void Awake()
    {
        base.Awake();
		ssrChars.onSelectionChange += onSelectionChange_chars;
    }

	void onSelectionChange_chars()
	{
		selectedEnemy = ssrChars.selectedIndex;
	}

	public override void OnSelectNewTab ()
	{
		base.OnSelectNewTab ();
		if (selectedTabIndex == 1)
		{
			GUIManager.instance.imgBtnStartText.sprite = GUIManager.instance.spriteBtnFight;
			GUIManager.instance.twnChangeChar[0].PlayForward();
			GUIManager.instance.twnVS[0].PlayForward();
			GUIManager.instance.twnVS[1].PlayForward();
			RefreshStage();
			// Resetting to page 0 first means the delayed lerp in SetToCurrentLevel starts from
			// the first enemy.
			if (ssrChars.selectedIndex != 0)
			{
				ssrChars.SetPage(0);
			}
			StartCoroutine( SetToCurrentLevel() );
			if (selectedEnemy < 0)
			{
				selectedEnemy = 0;
			}
		}
	}

	public override void Close ()
	{
		base.Close ();
        twnAlpha_form.PlayReverse();
        // A forced close skips reopening the galaxy form.
        if (!isForcingClose) {
			GUIManager.instance.formGalaxy.Open ();
		}
		GUIManager.instance.twnVS[0].PlayReverse();
		GUIManager.instance.twnVS[1].PlayReverse();
	}

	public override void Open ()
	{
		base.Open ();
        twnAlpha_form.PlayForward();
        // On the first opening a new story starts on tab 0 and a continued one on tab 1.
        if (selectedTabIndex < 0)
		{

			if (GUIManager.isNewStory)
			{
				selectedTabIndex = 0;
			}
			else
			{
				selectedTabIndex = 1;
			}
		}
		else
		{
			selectedTabIndex = selectedTabIndex;
		}
	}

	IEnumerator SetToCurrentLevel()
	{
		yield return new WaitForSeconds(0.3f);
		ssrChars.LerpToPage( ConfigManager.DATA_GAMESAVE["story"]["stage"].ToInt(), 3f	);
	}

	public void OnFinishClose()
	{
		if (twnAlpha_form.GetComponent<CanvasGroup>().alpha <= 0f)
		{
			gameObject.SetActive(false);
		}
	}

	public void OnClickButton(int index)
	{
		Debug.Log ("clicked button "+index);
		highlight.PlaySelectEffect ();
		selectedEnemy = index;
		ssrChars.LerpToPage (index, 3f);
	}

	public void RefreshStage()
	{
		// If the buttons have not been created yet, GUIManager.InitStoryEnemyBtns is asked to
		// build them before the loop reads them.
		if (buttons == null || buttons.Length == 0)
		{
			GUIManager.instance.InitStoryEnemyBtns();
		}
		for (int i = 0; i < buttons.Length; i++)
		{
            buttons[i].imgLock.enabled = (i < ConfigManager.DATA_GAMESAVE["story"]["stage"].ToInt());
			// The defeated value picks the difficulty icon; a negative value hides it.
			int dif = ConfigManager.DATA_GAMESAVE["bosses"][ConfigManager.currentHeroIds[i]]["defeated"].ToInt();

            buttons[i].imgDif.gameObject.SetActive(dif >= 0);
			buttons[i].imgDif.sprite =  Resources.Load<Sprite>("Prefabs/GUI/Shared/DifIcon"+dif);
		}
        imgPlayer.sprite = Resources.Load<Sprite>("Prefabs/GUI/Avatar/Square/" + ConfigManager.DATA_GAMESAVE["character"].ToString());
        imgPlayer.SetNativeSize();

	}

	public override bool ProcessKey(KeyCode key)
	{
		if (key == KeyCode.Escape)
		{
			// Escape on tab 2 goes back to tab 0 and consumes the key; other cases fall through to
			// the base form.
			if (selectedTabIndex == 2)
			{
				selectedTabIndex = 0;
				return true;
			}
		}
		return base.ProcessKey(key);
	}
}
