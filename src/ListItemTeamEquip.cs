/// <summary>
/// An emblem of PopUpTeam's team items, shown by its icon.
/// </summary>
public class ListItemTeamEquip : ListItemIcon
{
}
