/// <summary>
/// The menu events a menu tutorial (TutorialManagerGUI) can wait for to start: a screen opening.
/// </summary>
public enum TutEventConGUI
{
	Open_FightScreen,
	Open_UpgradeScreen,
	Open_EmblemScreen,
	Open_ArenaScreen
}
