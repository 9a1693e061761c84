/// <summary>
/// How a rewarded video ended: watched to the end, closed before its reward, or none could be shown.
/// </summary>
public enum AdsResult
{
	Finished,
	Skipped,
	Failed
}
