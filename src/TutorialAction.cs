/// <summary>
/// The in-fight tutorial's steps in the order TutorialManager waits for them, from FireSkill1Quick
/// at 0 to UseSpecialAbility at 4.
/// </summary>
public enum TutorialAction
{
	FireSkill1Quick,
	FireSkill1Full,
	FireSkill2Quick,
	FireSkill3Quick,
	UseSpecialAbility
}
