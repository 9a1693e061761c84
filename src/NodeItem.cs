/// <summary>
/// Twenty-three node item kinds, where NONE is 0 and rp is 22.
/// </summary>
public enum NodeItem
{
	NONE,
	heal_1,
	heal_2,
	heal_3,
	heal_4,
	heal_5,
	heal_6,
	heal_7,
	revive_1,
	revive_2,
	revive_3,
	revive_4,
	stamina_1,
	stamina_2,
	stamina_3,
	exp_1,
	exp_2,
	exp_3,
	dmg_1,
	dmg_2,
	dmg_3,
	gold,
	rp
}
