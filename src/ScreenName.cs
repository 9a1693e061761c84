// The screens reported to analytics.
public enum ScreenName
{
	/// <summary>
	/// Members take values in order from 0, so inserting or reordering one changes the number of
	/// every later screen.
	/// </summary>
	Heroes,
	Heroes_Upgrade,
	Heroes_Emblem,
	Inventory,
	Cubes,
	Cubes_Spin,
	FightModes,
	Galaxy,
	Galaxy_System,
	Arena_Solo,
	Arena_Team,
	ScreenArenaItemSolo,
	ScreenArenaItemTeam,
	Leaderboard,
	Leaderboard_AccLvl,
	Leaderboard_Power,
	Leaderboard_Versus,
	Leaderboard_Galaxy,
	Leaderboard_Solo,
	Leaderboard_Team,
	DailyRewards,
	/// <summary>
	/// Last member, with value 21, so a screen added after it leaves all earlier values unchanged.
	/// </summary>
	GiftCode
}
