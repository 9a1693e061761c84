/*
 * A card of the Gen2 screens, filled by the form that shows it: a cube type or top prize on the cube screen, a
 * chapter reward, a hero skill (with the ranks that unlock it) or an arena item and log entry.
 */
using UnityEngine;
using UnityEngine.UI;

public class CardCube : MonoBehaviour
{
	public int idCard;
	public string idCube;
	public Text nameCube;
	public Text nameFather;
	public Text info;
	public Text amount;
	public Image imageCube;
	public Image imageType;
	public Image imageBase;
	public Image imageActive;
	public Button button;
	public GameObject noteObj;
	public GameObject lockObj;
	public TweenAlpha tweenAlpha;
	public TweenPosition tweenPosition;
	public UnlockSkill[] unlockSkill;
}
