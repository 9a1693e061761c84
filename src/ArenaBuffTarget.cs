/// <summary>
/// Three arena buff target kinds, numbered 0 to 2 in declaration order.
/// </summary>
public enum ArenaBuffTarget
{
	self,
	other,
	currentPos
}
