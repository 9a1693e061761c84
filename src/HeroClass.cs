/*
 * Bit-flag hero classes where each value is 1 << (the matching PlanetType value − 1), so ELECTRIC
 * is 32.
 */
using System;

[Flags]
public enum HeroClass
{
	FIRE = 1,
	DARK = 2,
	TOXIC = 4,
	ICE = 8,
	BLOOD = 16,
	ELECTRIC = 32
}
