using System.Linq;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

public class UltimateTests
{
	readonly ITestOutputHelper output;
	public UltimateTests(ITestOutputHelper output) { this.output = output; }

	// A training fight of hero against enemy, the hero's skills and True Form unlocked in the save as upgrades leave
	// them, the enemy's AI off.
	static TestGame StartFight(string hero, string enemy, bool transUnlocked = true)
	{
		TestGame game = new TestGame();
		game.Wait(2);
		LitJson.JsonData boss = ConfigManager.DATA_GAMESAVE["bosses"][hero];
		for (int k = 0; k < 3; k++)
			boss["unlockSkill"][k] = true;
		boss["isTransUnlocked"] = transUnlocked;
		boss["isSonicBlastUnlocked"] = transUnlocked;
		GUIManager2.instance.StartGame(GameType.Training, "map_0", false,
			new[] { HeroStats.GetPlayerHeroStats(hero, GameType.Training, enemy) }, new[] { HeroStats.GetEnemyHeroStats(enemy, GameType.Training, hero) });
		game.Wait(2);
		Assert.True(GameManager.isGameStarted);
		GameManager.instance.aiCtrl.enabled = false;
		return game;
	}

	[Theory]
	[InlineData("Goku", "4")]
	[InlineData("Ice1", "4")]
	[InlineData("Blood1", "4")]
	[InlineData("Dark1", "1")]
	[InlineData("Hulk", "1")]
	[InlineData("Zeus", "1")]
	public void Explore(string hero, string button)
	{
		using (TestGame game = StartFight(hero, "Frieza"))
		{
			GameManager gm = GameManager.instance;
			BaseCharacter me = gm.char0, enemy = gm.char1;
			me.ultiCharge = 1f;
			game.Do("AnalogControlV2Right PressButton 5");
			output.WriteLine("trans " + me.isOnTrans + " me " + me.transform.position + " enemy " + enemy.transform.position);
			game.Wait(1.2f);
			float h = enemy.health;
			game.Do("AnalogControlV2Right PressButton " + button);
			output.WriteLine("skill " + me.skillDataSmall.id + " charging " + me.isChargingMedium + " mana " + me.mana);
			game.Wait(1.5f);
			game.Do("AnalogControlV2Right ReleaseButton " + button);
			for (int i = 0; i < 12; i++)
			{
				game.Wait(0.25f);
				output.WriteLine($"t{i} enemy {enemy.health} pos {enemy.transform.position} hooked {enemy.hookedByEnemy} capt {enemy.currentCapturedDuration:F2} kd {enemy.isKnockdown} me {me.currentClipName} projs {string.Join(",", me.myProjectiles.Select(p => p.name))}");
			}
			foreach (string l in game.log.Where(l => l.Contains("xception") || l.StartsWith("Error")).Take(5)) output.WriteLine(l);
			Assert.Empty(game.Errors);
			Assert.True(enemy.health < h);
		}
	}
}
