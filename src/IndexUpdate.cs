using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One upgradable stat of the hero on the power-up screen (Health, Mana, Armor, Resist, Melee, Spell): its upgrade
/// rank (D, C, B, A, S, SS, ten levels each), its level within the rank and its value. FormUpdate fills it and Enable
/// shows it; tapping it opens the upgrade pop-up for the stat. The alpha effects flash it when a skill asks for it.
/// </summary>
public class IndexUpdate : MonoBehaviour
{
	static readonly string[] RANK_NAMES = { "D", "C", "B", "A", "S", "SS" };

	public string nameKey;
	public int rankUpdate;
	public int levelUpdate;
	public float valueUpdate;

	public Text textName;
	public Text textRank;
	public Text textLevel;
	public Text textValue;

	public TweenAlpha twn_AlphaEffect;
	public TweenAlpha twn_AlphaEffect2;

	public void Enable()
	{
		textName.text = nameKey;
		textRank.text = RANK_NAMES[Mathf.Clamp(rankUpdate, 0, RANK_NAMES.Length - 1)];
		textLevel.text = levelUpdate.ToString();
		textValue.text = valueUpdate + (nameKey == "Armor" || nameKey == "Resist" ? "%" : string.Empty);
	}
}
