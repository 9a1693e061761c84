using System.Linq;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

public class FightTests
{
	readonly ITestOutputHelper output;
	public FightTests(ITestOutputHelper output) { this.output = output; }

	[Fact]
	public void Probe()
	{
		using (TestGame game = new TestGame())
		{
			game.Wait(2);
			game.Do("GUIManager2 StartGame Training map_0");
			game.Wait(4);
			GameManager gm = GameManager.instance;
			output.WriteLine("stats " + gm.char0.heroStats.finalStats[HeroStatId.Health] + " " + gm.char0.maxHealth + " mana " + gm.char0.heroStats.finalStats[HeroStatId.Mana] + " " + gm.char0.maxMana + " gold " + ConfigManager.DATA_GAMESAVE["gold"]);
			for (int i = 0; i < 200; i++)
			{
				game.Do("AnalogControlV2Right PressButton 0");
				game.Wait(0.1f);
				game.Do("AnalogControlV2Right ReleaseButton 0");
				for (int f = 0; f < 24; f++) { game.Wait(1/60f); if (gm.char0 != null && Mathf.Abs(gm.char0.transform.position.x - gm.char1.transform.position.x) < 0.6f) output.WriteLine("  f " + gm.char0.transform.position.x + " " + gm.char0.currentClipName + " | " + gm.char1.transform.position.x + " " + gm.char1.currentClipName + " dash " + gm.char1.isDashing + " " + gm.char1.targetDashPos.x); }
				if (GameManager.instance == null) break;
				output.WriteLine(i + " " + gm.char0.transform.position + " " + gm.char0.health + "/" + gm.char0.maxHealth + " " + gm.char0.currentClipName + " | " + gm.char1.transform.position + " " + gm.char1.health + " " + gm.char1.currentClipName);
			}
			game.Wait(10);
			output.WriteLine(UnityEngine.SceneManagement.SceneManager.GetActiveScene().name + " gold " + ConfigManager.DATA_GAMESAVE["gold"]);
			foreach (string l in game.log.Skip(0)) if (!l.StartsWith(">")) output.WriteLine(l);
		}
	}
}
