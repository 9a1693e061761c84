/// <summary>
/// Four pop-up sale triggers numbered 0 to 3, with numbering separate from IAPLocation.
/// </summary>
public enum IAP_PopUp_Location
{
	doneTutUpgrade,
	dailyAppLaunch,
	endGameGalaxy,
	endGameVersus
}
