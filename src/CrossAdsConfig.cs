/// <summary>
/// The cross-promotion settings GameContext keeps: whether the Google+ link is offered and whether interstitial ads
/// are shown.
/// </summary>
public class CrossAdsConfig
{
	public bool googlePlus;
	public bool interShow;
}
