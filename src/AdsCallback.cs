/// <summary>
/// What AdmobManager hands back when a rewarded video it showed has ended.
/// </summary>
public class AdsCallback
{
	public AdsResult result;

	public AdsCallback(AdsResult result)
	{
		this.result = result;
	}
}
