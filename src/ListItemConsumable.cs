/// <summary>
/// A consumable category of PopUpPreFight's item list, with its place in the list.
/// </summary>
public class ListItemConsumable : ListItem
{
	public int index;
}
