/// <summary>
/// Four rarity tiers, numbered from Common at 0 through Legendary at 3.
/// </summary>
public enum Rarity
{
	Common,
	Uncommon,
	Rare,
	Legendary
}
