// The achievements, each named like its CONFIG_ACHIEVEMENTS entry.
public enum Achievement
{
	/// <summary>
	/// Each member's value follows its order here: this one is 0 and the last is 17.
	/// </summary>
	achievementTutorialFinish,
	achievementEmblemsCollector,
	achievementStarBoss,
	achievementLevelUp,
	achievementLevelUpExpert,
	achievementUpgradeHeroEntry,
	achievementUpgradeHeroAdvanced,
	achievementUpgradeHeroExpert,
	achievementSurvival,
	achievementPlayVersus,
	achievementWinVersus,
	achievementCommander,
	achievementRelativeTeam,
	achievementClassCollectAll,
	achievementClassCollect,
	achievementDefeatHero,
	achievementGoldMiner,
	achievementNobodyLikesAds
}
