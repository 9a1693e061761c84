/// <summary>
/// Eight arena buff kinds, numbered 0 to 7 in declaration order.
/// </summary>
public enum ArenaBuffId
{
	hyper,
	spirit,
	cloak,
	weak,
	bhole,
	zhour,
	frozen,
	poison
}
