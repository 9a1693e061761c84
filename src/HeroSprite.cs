/// <summary>
/// Eight hero sprite variants: Full at 0, then seven portrait kinds up to 7.
/// </summary>
public enum HeroSprite
{
	Full,
	Portrait,
	BigPortrait,
	CubePortrait,
	SmallPortrait,
	HeadPortrait,
	ColumnPortrait,
	CubeTopPrizePortrait
}
