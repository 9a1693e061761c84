// Names of the play events reported to analytics.
public static class AREventName
{
	public const string PLAY_GALAXY = "PLAY_GALAXY";
	public const string PLAY_VERSUS = "PLAY_VERSUS";
	public const string PLAY_ARENA = "PLAY_ARENA";
}
