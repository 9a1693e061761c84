/// <summary>
/// Five character mount points, with values running from 0 to 4 as declared.
/// </summary>
public enum CharMount
{
	HandLeft,
	HandRight,
	BellyFront,
	BellyBack,
	HeadOver
}
