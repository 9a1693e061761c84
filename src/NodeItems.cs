/*
 * A bit-flag mirror of NodeItem: each member equals 1 << its NodeItem value, so rp is 1 << 22.
 */
using System;

[Flags]
public enum NodeItems
{
	/// <summary>
	/// NONE is bit 1 rather than 0, so an empty mask names no member.
	/// </summary>
	NONE = 1,
	heal_1 = 2,
	heal_2 = 4,
	heal_3 = 8,
	heal_4 = 16,
	heal_5 = 32,
	heal_6 = 64,
	heal_7 = 128,
	revive_1 = 256,
	revive_2 = 512,
	revive_3 = 1024,
	revive_4 = 2048,
	stamina_1 = 4096,
	stamina_2 = 8192,
	stamina_3 = 16384,
	exp_1 = 32768,
	exp_2 = 65536,
	exp_3 = 131072,
	dmg_1 = 262144,
	dmg_2 = 524288,
	dmg_3 = 1048576,
	gold = 2097152,
	rp = 4194304
}
