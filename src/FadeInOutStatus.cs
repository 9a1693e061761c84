/// <summary>
/// Seven fade modes numbered 0 to 6, four of them naming a collision variant.
/// </summary>
public enum FadeInOutStatus
{
	In,
	Out,
	InOut,
	In_OutAfterCollision,
	InAfterCollision,
	OutAfterCollision,
	InOutAfterCollision
}
