// Kinds of events reported to the analytics service.
public enum EventCategory
{
	AchievementUnlocked,
	DebugSecretUsed,
	GiftReceived,
	HeroAwakened,
	HeroUnlocked,
	InAppFail,
	InAppSuccess,
	NewStory
}
