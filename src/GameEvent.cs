/// <summary>
/// A single game event, ftx2, whose only value is 0.
/// </summary>
public enum GameEvent
{
	ftx2
}
