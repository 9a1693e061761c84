using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;

// Starts the game as the player does, in a data folder of its own, and drives it through the host's commands.
public class TestGame : IDisposable
{
	public readonly string dataDir = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
	public readonly List<string> log = new List<string>();
	readonly Application.LogCallback onLog;

	public TestGame(string scene = null, string dataDir = null)
	{
		if (dataDir != null) this.dataDir = dataDir;
		Directory.CreateDirectory(this.dataDir);
		Environment.SetEnvironmentVariable("GAME_DATA_DIR", this.dataDir);
		PlayerPrefs.Reload();
		// The last game's pending continuations end in its own world, not in this one.
		MainThreadScheduler.Instance.Drain();
		foreach (GameObject go in Engine.AllOfType<GameObject>(true).ToList()) Engine.DestroyNow(go);
		// What a new process starts with: no test runner's context to send the game's awaits to other threads
		System.Threading.SynchronizationContext.SetSynchronizationContext(null);
		Time.timeScale = 1f;
		InputManager.isKeysEnabled = true;
		onLog = (text, stack, type) => log.Add(type == LogType.Log ? text : type + ": " + text + (type == LogType.Exception ? "\n" + stack : ""));
		Application.logMessageReceived += onLog;
		Host.Start(scene);
	}

	// Runs the typed command as the host does.
	public void Do(string command) { Host.Execute(command); }

	public void Wait(float seconds) { Host.Execute("wait " + seconds.ToString(System.Globalization.CultureInfo.InvariantCulture)); }

	// The exceptions the game logged.
	public IEnumerable<string> Errors { get { return log.Where(l => l.StartsWith("Exception") || l.StartsWith("Error")); } }

	public T Find<T>() where T : Component { return Engine.AllOfType<T>(true).First(); }

	public void Dispose()
	{
		Application.logMessageReceived -= onLog;
	}
}
