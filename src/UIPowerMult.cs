/*
 * The charge panel of the player's skill: shown while a skill charges, with the skill type's icon
 * and the multiplier reached so far.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIPowerMult : MonoBehaviour
{
	public Image imgType;
	public Text txtLevel;

	public void Show(string skillType)
	{
		imgType.sprite = Resources.Load<Sprite>("Prefabs/GUI/PowerMult/" + skillType);
		gameObject.SetActive(true);
	}

	public void SetLevel(int level)
	{
		txtLevel.text = "x" + level;
	}

	public void Hide()
	{
		gameObject.SetActive(false);
	}
}
