/*
 * One line on a locked skill card (CardCube.unlockSkill): the upgrade that unlocks the skill, with its rank and level.
 */
using UnityEngine;
using UnityEngine.UI;

public class UnlockSkill : MonoBehaviour
{
	public Text nameUnlockSkill;
	public Text rankUnlockSkill;
	public Text levelUnlockSkill;
}
