// The player's stats kept in the save's userStats and in the online user.
public enum UserStatType
{
	userExp,
	totalPower,
	heroesUnlocked,
	dailyQuestsDone
}
