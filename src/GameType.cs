/// <summary>
/// Seven game modes, from Training at 0 through Scanned at 6.
/// </summary>
public enum GameType
{
	Training,
	Story,
	Versus,
	Galaxy,
	Multiplayer,
	Arena,
	Scanned
}
