// Kinds of events reported to the analytics service.
public enum EventCategory
{
	AchievementUnlocked
}
