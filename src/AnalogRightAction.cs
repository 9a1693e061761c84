/// <summary>
/// Six right-analog actions, from Melee at 0 through Ulti at 5.
/// </summary>
public enum AnalogRightAction
{
	Melee,
	Bomb,
	Dash,
	Scatter,
	Beam,
	Ulti
}
