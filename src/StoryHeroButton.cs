/*
 * Hero button in a story hero picker. RenderItem binds it to the hero at an index in the base hero
 * list and colours its background by the hero's class. Setting isSelected plays or reverses the
 * highlight tweens, and setting isLocked shows or hides the lock icon.
 */
using UnityEngine;
using UnityEngine.UI;
using LitJson;

public class StoryHeroButton : MonoBehaviour 
{
	public int heroIndex;
	public string heroId;
	public JsonData heroConfig;
	public int heroClass;
	
	public Image imgBg;
	public Button btn;

	public ProgressBar progCooldown;
	public Text txtCooldown;

	public GameObject goAwaken;
	public GameObject goPR;
	public Image imgPRIcon;
	public Text txtPRVal;
	public Image imgLock;

	public TweenScale twnScale_container;
	public TweenPosition twnPos_hero;
	public TweenAlpha twnAlpha_bg;
	public TweenColor twnColor_hero;

	bool _isSelected;
	bool _isLocked;

	#region update and events
	/// <summary>
	/// Start overrides the tween timings, so tweens played before Start use whatever values they
	/// already had.
	/// </summary>
	void Start () 
	{
		twnAlpha_bg.duration = 0.3f;
		twnColor_hero.duration = 0.3f;

		twnScale_container.duration = 0.1f;
		twnScale_container.to = Vector3.one * 1.25f;
	}
	
	void Update () 
	{
	}
	#endregion

	#region api

	public void RenderItem(int hIndex)
	{
		heroIndex = hIndex;
		heroId = ConfigManager.baseHeroIds[heroIndex];
		heroConfig = ConfigManager.CONFIG_CHARACTERS[heroId];
		heroClass = heroConfig["type"].ToInt();

		// A listener is added only when btn was unassigned, so repeated renders don't stack
		// listeners, and an inspector-assigned btn gets none here. The lambda reads heroIndex at
		// click time, so it follows the latest render.
		if(btn == null)
		{
			btn = GetComponent<Button>();
			btn.onClick.AddListener(
				() =>
				{
					GUIManager.instance.formSelectHeroLite.OnSelectPlayerHero(heroIndex);
				}
			);
		}

		if(imgBg == null)
		{
			imgBg = transform.Find("Mask/BG").GetComponent<Image>();
		}

		if(imgBg != null)
		{
			// The hero's type value indexes the form's class colour array.
			imgBg.color = GUIManager.instance.formSelectHeroLite.classColors[heroClass];
		}
	}
	#endregion

	#region properties

	public bool isSelected
	{
		get
		{
			return _isSelected;
		}

		set
		{
			_isSelected = value;

			if(_isSelected)
			{
				twnAlpha_bg.PlayForward();
				twnScale_container.PlayForward();
				twnColor_hero.PlayForward();
			}
			else
			{
				twnAlpha_bg.PlayReverse();
				twnScale_container.PlayReverse();
				twnColor_hero.PlayReverse();
			}
		}
	}

	public void PlayHeroIntro()
	{
		twnPos_hero.PlayFromStart(false);
	}

	public bool isLocked
	{
		get
		{
			return _isLocked;
		}
		
		set
		{
			_isLocked = value;
			imgLock.gameObject.SetActive(_isLocked);
		}
	}
	#endregion
}
