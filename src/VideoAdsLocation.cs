/// <summary>
/// Where a rewarded video was watched, as reported to analytics.
/// </summary>
public enum VideoAdsLocation
{
	APGalaxyRevive
}
