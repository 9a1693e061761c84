/// <summary>
/// Three pellet spread styles numbered 0 to 2.
/// </summary>
public enum PelletStyle
{
	Shotgun,
	Firework,
	ClusterBomb
}
