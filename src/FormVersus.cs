/*
 * Versus opponent picker that, on opening, shows the player's saved hero and then spins through
 * the base heroes like a slot machine until one is revealed as the opponent. StartRollingHero arms
 * two countdowns that Update consumes: a short per-step delay that advances the enemy portrait,
 * and a random 2 to 2.5 second total that ends the spin with a reveal. Input and the back button
 * stay disabled from the start of the spin until RevealChar1 restores them. Closing goes back to
 * the galaxy form unless the close was forced.
 */
using System;
using LitJson;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using UnityEngine.UI;

public class FormVersus : FormBase
{
	public AudioClip acStartRolling;
	public AudioClip acFinishRolling;
	public AudioSource asStartRolling;

	/// <summary>
	/// Countdown fields use -1 as the idle value; a positive value is time still to run.
	/// </summary>
	private float minFixedRoll = 2f;
	private float maxFixedRoll = 2.5f;
	private float currentFixedRoll = -1f;

	private float minRollDelay = 0.03f;
	private float maxRollDelay = 1f;
	private float rollDelay = 0.05f;
	private float currentRollDelay = -1f;

	public AvatarHighlight highlightPlayer;
	public TweenScale twnScale_vs;
	public TweenHeightU twnH_form;

	public TweenPosition twnPos_btnPlayer;
	public TweenPosition twnPos_btnEnemy;

	public TweenAlpha twnAlpha_char1add;
	public Image imgChar1;
	public Image imgChar1add;
	public Image imgChar0;

	public int currentHeroIndex;

	public void ShowChar1(int index, bool reveal)
	{
		currentHeroIndex = index;
		string heroId = ConfigManager.baseHeroIds[index];
        imgEnemy.sprite = Resources.Load<Sprite>("Prefabs/GUI/Avatar/Square/" + heroId);
        imgEnemy.SetNativeSize();

		if (reveal)
		{
			RevealChar1( heroId );
		}
	}

	public void RevealChar1(string id)
	{
		Debug.Log("reveal char: "+id);
		imgChar1.gameObject.SetActive(true);
		imgChar1.sprite = Resources.Load<Sprite>("Prefabs/GUI/Avatar/Full/"+id);
		imgChar1.SetNativeSize();
		imgChar1add.sprite = Resources.Load<Sprite>("Prefabs/GUI/Avatar/Full/g/"+id);
		imgChar1add.SetNativeSize();
		twnAlpha_char1add.PlayFromStart ();

		highlight.gameObject.SetActive(true);
		highlight.Play ();
		highlightPlayer.Play();

        txtDesc.text = ConfigManager.CONFIG_CHARACTERS[id]["name"].ToString();
		GUIManager.instance.EnableStartButton();
		GUIManager.instance.DisableKeys (false);
		GUIManager.instance.ShowButtonBack (true);

		twnScale_vs.gameObject.SetActive(true);
		twnScale_vs.PlayFromStart ();

		//stop sound
		AudioManager.instance.FadeOut(asStartRolling, 0.1f);
		AudioManager.instance.Play(acFinishRolling);
	}

    public void RollHero(bool reveal)
	{
		// Advances to the next hero and wraps, so with five heroes index 4 rolls over to 0.
		int index = currentHeroIndex < ConfigManager.baseHeroIds.Length-1 ? currentHeroIndex + 1 : 0;
		ShowChar1(index, reveal);
	}

	/// <summary>
	/// The spin length is picked once per roll from 2 to 2.5 seconds, and each step waits
	/// minRollDelay.
	/// </summary>
	public void StartRollingHero()
	{
		//init
		currentFixedRoll = UnityEngine.Random.Range (minFixedRoll, maxFixedRoll);
		rollDelay = minRollDelay;
		currentRollDelay = rollDelay;
        imgChar1.gameObject.SetActive(false);

		highlight.gameObject.SetActive(false);

        txtDesc.text = "Searching...";

		GUIManager.instance.DisableStartButton ();
		twnScale_vs.gameObject.SetActive(false);
		GUIManager.instance.DisableKeys (true);
		GUIManager.instance.ShowButtonBack (false);

		//play sound
		asStartRolling = AudioManager.instance.Play(acStartRolling);
		// The rolling clip loops until RevealChar1 fades it out.
		asStartRolling.loop = true;

	}

	protected override void Update()
	{
		base.Update();
		if (currentFixedRoll > 0)
		{
			currentFixedRoll -= Time.deltaTime;
		}
		else if (currentFixedRoll > -1)
		{
			// When the total countdown passes zero it is parked at -1, the final step reveals the
			// hero, and the step countdown is also parked so no further steps run.
			currentFixedRoll = -1f;
			RollHero(true);
			currentRollDelay = -1f;
		}

		if (currentRollDelay > 0)
		{
			currentRollDelay -= Time.deltaTime;
		}
		else if (currentRollDelay > -1)
		{
			// Each time the step delay runs out it resets to rollDelay and shows the next portrait
			// without revealing; at 60 frames a second a 0.03 delay fires every second frame,
			// about 30 steps a second.
			currentRollDelay = rollDelay;
			RollHero(false);
		}
	}

	public Toggle[] buttonDif;
	public Text[] difText;
	public int selectedDifLevel;

	/// <summary>
	/// Highlights the chosen difficulty's label in white, dims the others to half-transparent grey,
	/// and saves the choice at once.
	/// </summary>
	public void OnSetDif(int difLevel)
	{
		selectedDifLevel = difLevel;
		for(int i = 0; i < difText.Length; i++)
		{
			difText[i].color = i == difLevel ? Color.white : new Color(0.75f, 0.75f, 0.75f, 0.5f);
		}
		ConfigManager.DATA_GAMESAVE["difficulty"] = difLevel;
		ConfigManager.SaveGame();
	}

	void OnEnable()
	{
		int index = -1;
		for (int i = 0; i < ConfigManager.DATA_GAMESAVE["bosses"].Count; i++)
		{
			if (index < 0
			    && ConfigManager.DATA_GAMESAVE["bosses"].GetKeyByIndex(i) == ConfigManager.DATA_GAMESAVE["character"].ToString())
			{
				index = i;
			}
		}
	}


    public TweenAlpha twnAlpha_map;
    public CanvasGroup cgMap;

    public TweenAlpha twnAlpha_form;

    public GameObject selectPlayer;
    public GameObject selectEnemy;

    public AvatarHighlight highlight;

    public Button[] buttons;

    public ScrollSnapRect mapScroller;
    public TweenAlpha twnAlpha_text;

    public Text txtDesc;

    public Image imgPlayer;
    public Image imgEnemy;

    public TweenScale[] twnScale_buttons;

    public GameObject mapContainer;
    public GameObject heroContainer;

    public Button btnSelectMap;

	private bool tmpForceClose;

    /// <summary>
    /// A forced close is remembered in tmpForceClose so OnQuitConfirm skips opening the galaxy
    /// form; the flag is then cleared for the next close.
    /// </summary>
    public override void Close() {
		if (isForcingClose)
		{
		    tmpForceClose = true;
		}
		OnQuitConfirm(true);
	}
		
    private void OnQuitConfirm(bool answer)
    {
        if (answer) {
            base.Close();
            twnAlpha_form.PlayReverse();
            twnPos_btnPlayer.PlayReverse();
            twnPos_btnEnemy.PlayReverse();
            twnH_form.PlayReverse();
			if (!tmpForceClose)
			{
				GUIManager.instance.formGalaxy.Open();
			}
			tmpForceClose = false;
        }
    }

    public int selectedMap;

    public override void Open()
    {
        base.Open();
        twnAlpha_form.PlayForward();


        imgPlayer.sprite = Resources.Load<Sprite>("Prefabs/GUI/Avatar/Square/" + ConfigManager.DATA_GAMESAVE["character"].ToString());
        imgPlayer.SetNativeSize();

		// Both the square and the full portrait come from the character id in the save data.
		imgChar0.sprite = Resources.Load<Sprite>("Prefabs/GUI/Avatar/Full/" + ConfigManager.DATA_GAMESAVE["character"].ToString());
		imgChar0.SetNativeSize();

		GUIManager.instance.ShowChars(false);

		twnPos_btnPlayer.PlayForward();
		twnPos_btnEnemy.PlayForward();

		StartRollingHero ();
		twnH_form.PlayForward ();

		GUIManager.instance.imgBtnStartText.sprite = GUIManager.instance.spriteBtnFight;

    }

    public void OnFinishClose()
    {
        if (twnAlpha_form.GetComponent<CanvasGroup>().alpha <= 0f)
        {
            gameObject.SetActive(false);
        }
    }

    public void OnClickPlayer()
    {

    }

    public void OnClickEnemy()
    {

    }
}
