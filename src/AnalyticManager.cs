using System.Collections.Generic;
using Firebase.Analytics;

// Reports the game's events, screens and user properties to the analytics service.
public class AnalyticManager
{
	private static AnalyticManager instance;
	public static AnalyticManager Instance
	{
		get
		{
			if(instance == null)
			{
				instance = new AnalyticManager();
			}
			return instance;
		}
	}

	public void ReportEvent(string eventName, string value = "")
	{
		if(string.IsNullOrEmpty(value))
		{
			FirebaseAnalytics.LogEvent(eventName);
		}
		else
		{
			FirebaseAnalytics.LogEvent(eventName, "value", value);
		}
	}

	// Reports an event with its parameters given as name, value, name, value, ...
	public static void ReportEventParam(string eventName, params string[] nameValues)
	{
		List<Parameter> parameters = new List<Parameter>();
		for(int i = 0; i + 1 < nameValues.Length; i += 2)
		{
			parameters.Add(new Parameter(nameValues[i], nameValues[i + 1]));
		}
		FirebaseAnalytics.LogEvent(eventName, parameters.ToArray());
	}

	public static void SetScreen(ScreenName screen)
	{
		FirebaseAnalytics.SetCurrentScreen(screen.ToString(), screen.ToString());
	}

	public static void SetUserProperty(string name, string value)
	{
		FirebaseAnalytics.SetUserProperty(name, value);
	}
}
