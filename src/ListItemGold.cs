/// <summary>
/// A pack of FormGold's or FormDiamond's list: the pop-up that buys it reads the pack from the item's data.
/// </summary>
public class ListItemGold : ListItem
{
}
