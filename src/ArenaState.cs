/// <summary>
/// Four arena phases numbered 0 to 3, from prep through end.
/// </summary>
public enum ArenaState
{
	prep,
	going,
	sum,
	end
}
