/// <summary>
/// Eight purchase locations in which four PopUp names echo IAP_PopUp_Location members, though their
/// numbers differ.
/// </summary>
public enum IAPLocation
{
	StoreGem,
	StoreGold,
	PopUpSale_doneTutUpgrade,
	PopUpSale_dailyAppLaunch,
	PopUpAfterPlay_galaxy,
	PopUpAfterPlay_versus,
	StarterSale,
	DailySale
}
