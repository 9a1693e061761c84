using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A hero card of the hero lists (heroes screen, arena team, versus): the hero it stands for and the parts of the card
/// the screens fill in (portrait, rarity background and frame, class, stars, power, arena health and rest time).
/// </summary>
public class CardHero : MonoBehaviour
{
	public int idCard;
	public string idHero;
	public string idHeroAwake;
	public string idHeroNormal;

	public Button button;
	public Image background;
	public Image frame;
	public Image imageHero;
	public Image classHero;
	public Image star;
	public Image healthBar;
	public Text nameHero;
	public Text powerUp;
	public Text timeCountDown;

	public GameObject activeObj;
	public GameObject lockObject;
	public GameObject openObject;
	public GameObject awakenedObject;
	public GameObject icon_Attention;
	public GameObject diedObj;
	public GameObject effectObj;

	public TweenAlpha tweenAlpha;
	public TweenPosition tweenPosition;
}
