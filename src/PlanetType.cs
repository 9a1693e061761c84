/// <summary>
/// NEUTRAL at 0, then six names matching HeroClass members, numbered 1 to 6.
/// </summary>
public enum PlanetType
{
	NEUTRAL,
	FIRE,
	DARK,
	TOXIC,
	ICE,
	BLOOD,
	ELECTRIC
}
