using Firebase.Analytics;

// Reports game events by kind to the analytics service.
public class GoogleAnalyticManager
{
	public void ReportEvent(EventCategory category, string action)
	{
		FirebaseAnalytics.LogEvent(category.ToString(), "action", action);
	}
}
