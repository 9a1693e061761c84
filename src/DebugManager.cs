using UnityEngine;

// The first UI generation's debug log: its messages go to the console.
public static class DebugManager
{
	public static void Log(string message)
	{
		Debug.Log(message);
	}
}
