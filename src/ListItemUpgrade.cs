/// <summary>
/// A stat upgrade of PopUpTeam's list: opening it shows its upgrade (the item's selected part), closing hides it.
/// </summary>
public class ListItemUpgrade : ListItem
{
	public int index;

	public void OpenUpgrade()
	{
		isSelected = true;
	}

	public void CloseUpgrade()
	{
		isSelected = false;
	}
}
