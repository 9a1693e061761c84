/// <summary>
/// What the player does in the menus that a step of a menu tutorial (TutorialManagerGUI) waits for. None: no step is
/// waiting.
/// </summary>
public enum TutorialActionGUI
{
	None,
	GoBack,
	GoHome,
	OpenScreenHero,
	OpenScreenHero_emblem,
	OpenScreenUpgrade,
	OpenSkills,
	OpenScreenEmblem,
	EquipEmblem,
	OpenScreenCube,
	OpenScreenCube_second,
	SelectCubeType_tutorial,
	StartRollingCube,
	StopRollingCube,
	DoneFirstCube,
	OpenFightScreen,
	OpenFightScreen_Boss,
	OpenFightScreen_2ndSystem,
	OpenGalaxyScreen,
	EnterFirstStarSystem,
	SelectSecondStarSystem,
	EnterSecondStarSystem,
	OpenScreenArenaSolo,
	EquipSecondHeroSlot,
	OpenArenaItem,
	CloseArenaItem,
	FightArenaSolo,
	ArenaSoloRevive
}
