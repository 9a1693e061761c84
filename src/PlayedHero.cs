// A hero and how many times the player has played it.
public class PlayedHero
{
	public string heroId;
	public int timesPlayed;

	public PlayedHero(string heroId, int timesPlayed)
	{
		this.heroId = heroId;
		this.timesPlayed = timesPlayed;
	}
}
