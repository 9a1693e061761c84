/// <summary>
/// Axis sets for random movement, from None at 0 through XYZ at 4.
/// </summary>
public enum RandomMoveCoordinates
{
	None,
	XY,
	XZ,
	YZ,
	XYZ
}
