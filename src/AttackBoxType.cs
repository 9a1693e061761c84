/// <summary>
/// Six attack box kinds, from Melee at 0 to Ulti at 5.
/// </summary>
public enum AttackBoxType
{
	Melee,
	Throw,
	Kame,
	Bomb,
	Shield,
	Ulti
}
