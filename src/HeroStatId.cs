/// <summary>
/// Sixteen hero stat identifiers numbered 0 to 15, and NodeBuff reuses nine of these names with
/// different numbers.
/// </summary>
public enum HeroStatId
{
	Health,
	Mana,
	Armor,
	Resist,
	Melee,
	Spell,
	CritRate,
	CritMult,
	GenHPPerSec,
	GenMPPerSec,
	FlyMPPerSec,
	BaseMeleeDamage,
	MoveSpeed,
	UltiChargeRate,
	DebuffDurRate,
	ExpRate
}
