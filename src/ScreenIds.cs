/// <summary>
/// Three screen identifiers: Home is 0, Upgrade is 1 and Emblem is 2.
/// </summary>
public enum ScreenIds
{
	Home,
	Upgrade,
	Emblem
}
