/// <summary>
/// Six currency kinds with implicit values, so reordering renumbers every later member.
/// </summary>
public enum CurrencyType
{
	gold,
	diamond,
	rep,
	money,
	frag_destiny,
	glory
}
