/// <summary>
/// Six leaderboard kinds numbered 0 to 5, from arenasolo through accpower.
/// </summary>
public enum LeaderboardType
{
	arenasolo,
	arenateam,
	versus,
	galaxy,
	acclevel,
	accpower
}
