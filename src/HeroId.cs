/*
 * Bit-flag heroes with one bit each, from 1 to 8192, so all fourteen combined make 16383.
 */
using System;

[Flags]
public enum HeroId
{
	Goku = 1,
	Hulk = 2,
	Ironman = 4,
	Frieza = 8,
	GreenArrow = 16,
	Thor = 32,
	Vivi = 64,
	Krobelus = 128,
	Dark1 = 256,
	Blood1 = 512,
	Ice1 = 1024,
	Zeus = 2048,
	GokuMaster = 4096,
	GokuMasterDark = 8192
}
