/// <summary>
/// Arena ranking kinds: solo is 0 and team is 1.
/// </summary>
public enum ArenaRankType
{
	solo,
	team
}
