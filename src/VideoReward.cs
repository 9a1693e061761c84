// The rewards the first UI generation gives for watching a video, each with its own cooldown in CONFIG_VideoGift.
public enum VideoReward
{
	Cube,
	Energy,
	Heal,
	Revive
}
