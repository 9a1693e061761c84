using LitJson;

// The remote settings, read from the RemoteConfig config file.
public static class SBRemoteConfig
{
	private static JsonData values;

	public static string GetValue(RemoteConfigKey key)
	{
		if(values == null)
		{
			values = ConfigManager.LoadConfig("RemoteConfig");
		}
		return values.ContainsKey(key.ToString()) ? values[key.ToString()].ToString() : string.Empty;
	}
}
