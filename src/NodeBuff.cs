/// <summary>
/// Node buff stats with NONE at 0, then nine HeroStatId names renumbered 1 to 9.
/// </summary>
public enum NodeBuff
{
	NONE,
	Health,
	Mana,
	Armor,
	Resist,
	Melee,
	Spell,
	CritRate,
	CritMult,
	DebuffDurRate
}
