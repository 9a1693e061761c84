/*
 * Drives the hero selection screen, where a snapping scroller's page change sets
 * selectedPlayerHeroIndex. That setter stores the chosen hero id in the save data and in
 * ConfigManager.charId, restyles the title and lens, and enables start only for an unlocked hero
 * with no versus cooldown running. Open resets to the first tab, refreshes lock and power-rating
 * badges, and leaves scrolling to the saved hero for the next Update. The target given to Show
 * decides whether ConfirmSelection opens the story or versus form, and in versus mode Update
 * refreshes cooldown timers about once a second.
 */
using LitJson;
using UnityEngine;
using UnityEngine.UI;
using EvneLin;

public class FormSelectHeroLite : FormBase
{
	public GameObject heroButtonsContainer;
	public Color[] classColors;
	public SelectHeroTarget target;
	public ScrollSnapRect ssrChars;
	public TweenScale twnScale_lens;
	public Text txtTitle;
	public UITweener[] twns_heroIntro;
	public Image imgHeroIntro;
	public Text txtHeroIntroDesc;
	public Text txtHeroIntroStats;

    public TweenPosition twnPos_storySep;

	public TweenAlpha twnAlpha_playerHeroGlow;

	public TweenAlpha twnAlpha_form;

	private bool selectHeroNextFrame;

	public StoryHeroButton[] storyHeroButtons;

	/// <summary>
	/// One index i is used across storyHeroButtons, baseHeroIds, CONFIG_CHARACTERS and the save's
	/// bosses list, so their orders must agree; -1 means no hero is selected.
	/// </summary>
	private int _selectedPlayerHeroIndex = -1;
	public int selectedPlayerHeroIndex
	{
		get { return _selectedPlayerHeroIndex; }
		set
		{
			// The old selection is cleared first, so assigning -1 only deselects.
			if (_selectedPlayerHeroIndex >= 0)
			{
				storyHeroButtons[_selectedPlayerHeroIndex].isSelected = false;
				txtTitle.text = "SELECT YOUR HERO";
				twnScale_lens.gameObject.SetActive(false);
			}

			_selectedPlayerHeroIndex = value;
			if (_selectedPlayerHeroIndex >= 0)
			{
				// Cooldowns are updated before the start check below, because that check reads
				// whether this hero's cooldown bar is active.
				UpdateHeroCooldown ();
				ConfigManager.DATA_GAMESAVE ["character"] = ConfigManager.baseHeroIds [_selectedPlayerHeroIndex];
				ConfigManager.charId = ConfigManager.baseHeroIds [_selectedPlayerHeroIndex];

				storyHeroButtons [_selectedPlayerHeroIndex].isSelected = true;
				twnAlpha_playerHeroGlow.PlayFromStart ();
				txtTitle.text = ConfigManager.CONFIG_CHARACTERS[_selectedPlayerHeroIndex]["name"].ToString();
				txtTitle.GetComponent<TweenScale>().PlayFromStart();
				if (!twnScale_lens.gameObject.activeSelf)
				{
					twnScale_lens.gameObject.SetActive(true);
				}

				Color heroColor = ConfigManager.instance.heroColors[ConfigManager.CONFIG_CHARACTERS[_selectedPlayerHeroIndex]["type"].ToInt()];

				txtTitle.GetComponent<Outline> ().effectColor = Utils.TintColor (txtTitle.GetComponent<Outline> ().effectColor, heroColor);

				twnScale_lens.GetComponent<Image>().color = heroColor;
				twnScale_lens.PlayFromStart();
				twnScale_lens.GetComponent<TweenAlpha>().PlayFromStart();


				// Outside versus mode UpdateHeroCooldown hides every cooldown bar, so only the
				// unlock flag decides.
				if (ConfigManager.DATA_GAMESAVE["bosses"][_selectedPlayerHeroIndex]["unlocked"].ToBool()
					&& !storyHeroButtons[_selectedPlayerHeroIndex].progCooldown.gameObject.activeSelf)
				{
					GUIManager.instance.EnableStartButton();
				}
				else
				{
					GUIManager.instance.DisableStartButton();
				}
			}
		}
	}

    protected override void Awake()
    {
        base.Awake();
        ssrChars.onSelectionChange += onSelectionChange_chars;

        // Buttons are collected in hierarchy order, which is the order index i refers to
        // everywhere else.
        twns_heroIntro = formTabs[1].transform.Find("Container").GetComponentsInChildren<UITweener>();
        storyHeroButtons = heroButtonsContainer.GetComponentsInChildren<StoryHeroButton>();
        for (int i = 0; i < storyHeroButtons.Length; i++)
        {
            storyHeroButtons[i].imgPRIcon.transform.localScale = Vector3.one;
        }
    }

    void onSelectionChange_chars()
    {
		selectedPlayerHeroIndex = ssrChars.selectedIndex;
    }

	public override void Close ()
	{
		base.Close ();
        twnAlpha_form.PlayReverse();
	}

	public void ConfirmSelection()
	{
		Close ();
		switch (target)
		{
			case SelectHeroTarget.Story: GUIManager.instance.formStory.Open(); break;
			case SelectHeroTarget.Versus: GUIManager.instance.formVersus.Open(); break;
		}

	}

	public void Show(SelectHeroTarget targ)
	{
		target = targ;
		Open ();
	}

	public override void Open ()
	{
		base.Open ();

        twnAlpha_form.PlayForward();
		GUIManager.instance.DisableStartButton ();

		formTabs [1].cg.alpha = 0f;
		formTabs [1].gameObject.SetActive (false);
		selectedTabIndex = 0;
		// The scroll to the saved hero is left to the next Update rather than done here.
		selectHeroNextFrame = true;

		Refresh ();

		GUIManager.instance.imgBtnStartText.sprite = GUIManager.instance.spriteBtnSelect;
	}

	public void UpdateHeroCooldown()
	{
		for (int i = 0; i < storyHeroButtons.Length; i++)
		{
			var _id = ConfigManager.baseHeroIds[i];
			if (target == SelectHeroTarget.Versus
			    && ConfigManager.versusCooldown != null
			    && ConfigManager.versusCooldown.ContainsKey(_id))
			{
				if (!storyHeroButtons[i].progCooldown.gameObject.activeSelf)
				{
					storyHeroButtons[i].progCooldown.gameObject.SetActive(true);
				}

				// For example, 125.7 seconds left gives 2 minutes and floor(125.7 - 120) = 5
				// seconds, shown as 02:05; with a configured versusCooldown of 300 the bar would
				// read about 0.42.
				float cooldownLeft = ConfigManager.versusCooldown[_id];
				int cooldownMinutes = Mathf.FloorToInt(cooldownLeft / 60f);
				int cooldownSeconds = Mathf.FloorToInt(cooldownLeft - cooldownMinutes * 60f);
				storyHeroButtons[i].txtCooldown.text = cooldownMinutes.ToString("D2") + ":" + cooldownSeconds.ToString("D2");

				storyHeroButtons[i].progCooldown.progress = cooldownLeft / ConfigManager.CONFIG_Game["versusCooldown"].ToFloat();
			}
			else
			{
				if (storyHeroButtons[i].progCooldown.gameObject.activeSelf)
				{
					storyHeroButtons[i].progCooldown.gameObject.SetActive(false);
				}
			}
		}
	}

	public void Refresh()
	{
		for (int i = 0; i < storyHeroButtons.Length; i++)
		{
			var _id = ConfigManager.baseHeroIds[i];
			// Entry i of bosses is read by position here and by key for the power rating.
			bool isUnlocked = ConfigManager.DATA_GAMESAVE["bosses"][i]["unlocked"].ToBool();
			bool isTransUnlocked = ConfigManager.DATA_GAMESAVE["bosses"][i]["isTransUnlocked"].ToBool();

			storyHeroButtons[i].goPR.SetActive(isUnlocked);
			storyHeroButtons[i].goAwaken.SetActive(isTransUnlocked);

			//show difficulty icon for pr
			if (isUnlocked)
			{
				var pr = ConfigManager.GetPowerRating(ConfigManager.DATA_GAMESAVE["bosses"].GetKeyByIndex(i));
				int _dif = ConfigManager.GetHeroLevel(_id);
				storyHeroButtons[i].imgPRIcon.sprite = Resources.Load<Sprite>("Prefabs/GUI/Shared/DifIcon"+_dif);
				storyHeroButtons[i].txtPRVal.text = pr.ToString();
			}


			storyHeroButtons[i].isLocked = !ConfigManager.DATA_GAMESAVE["bosses"][i]["unlocked"].ToBool();
		}
	}

	public void OnFinishClose()
	{
		// Deactivates only when fully faded out, so the form stays active while any alpha remains.
		if (twnAlpha_form.GetComponent<CanvasGroup>().alpha <= 0f)
		{
			gameObject.SetActive(false);
		}
	}

	protected override void Update ()
	{
		base.Update ();

		if (selectHeroNextFrame)
		{
			selectHeroNextFrame = false;
			if (!string.IsNullOrEmpty (ConfigManager.charId))
			{
                // Looks up the saved hero id's position in baseHeroIds and scrolls there.
                int index = new System.Collections.Generic.List<string>(ConfigManager.baseHeroIds).IndexOf(ConfigManager.charId);
				ssrChars.SetPage (index);
			}
			else
			{
				ssrChars.SetPage (0);
			}
		}

		if (target == SelectHeroTarget.Versus)
		{
			// timeTillNextSec starts at 0, so the first versus Update refreshes cooldowns at once
			// and later ones about every second of RealTime.deltaTime.
			if (timeTillNextSec > 0)
			{
				timeTillNextSec -= RealTime.deltaTime;
			}
			else
			{
				timeTillNextSec = 1f;
				UpdateHeroCooldown ();
			}
		}
	}

	private float timeTillNextSec;

	public void OnSelectPlayerHero(int index)
	{
		ssrChars.LerpToPage(index, 10f);
	}

	public void OnNewGameAnswer(bool answer)
	{
		// Only a confirmed answer replaces the save with a fresh load of the GameSave config,
		// saves it and reloads the scene.
		if (answer)
		{
			ConfigManager.DATA_GAMESAVE = ConfigManager.LoadConfig ("GameSave");
			ConfigManager.SaveGame ();
			GUIManager.instance.ReloadScene ();
		}
	}

	public void ShowHeroIntro()
	{
		selectedTabIndex = 1;
		// Requires a selected hero; the index is turned into an id for the sprite path and
		// character config.
		string heroId = ConfigManager.baseHeroIds[selectedPlayerHeroIndex];
		imgHeroIntro.sprite = Resources.Load<Sprite>("Prefabs/GUI/Avatar/Full/2/"+heroId);
		imgHeroIntro.SetNativeSize();
		txtHeroIntroDesc.text = ConfigManager.CONFIG_CHARACTERS[heroId]["introDesc"].ToString();
		txtHeroIntroStats.text = ConfigManager.CONFIG_CHARACTERS[heroId]["introStats"].ToString();
		Utils.PlayTweens(twns_heroIntro, true);
	}

	public override bool ProcessKey(KeyCode key)
	{
		if (key == KeyCode.Escape)
		{
			// Escape on the intro tab returns to the list and consumes the key; on the list it
			// only plays the click and still passes the key on.
			if (selectedTabIndex == 1)
			{
				AudioManager.instance.OnButtonClick();
				selectedTabIndex = 0;
				return true;
			}
			else if (selectedTabIndex == 0)
			{
				AudioManager.instance.OnButtonClick();
			}
		}
		return base.ProcessKey(key);
	}

	protected override void Start ()
	{
		base.Start ();
		for (int i = 0; i < storyHeroButtons.Length; i++)
		{
			storyHeroButtons[i].RenderItem(i);
		}
	}
}
