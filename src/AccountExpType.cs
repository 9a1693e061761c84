// What earns account exp; CONFIG_Game accountExp holds the amounts for each.
public enum AccountExpType
{
	doneDailyQuest,
	doneAchievement,
	winFight
}
