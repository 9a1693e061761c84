/*
 * Plays a versus run from the main menu's fight screen. It checks the opponent search, the start
 * of a versus fight, and the save's counters for plays, wins, score and the cached leaderboard
 * value. The first OnClickFight only ends the search and stays on the menu; the second starts the
 * fight. A won round loads the next opponent in the same scene, and quitting returns to the menu
 * with one more play but no more wins.
 */
using System.Linq;
using LitJson;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class VersusTests
{
	/// <summary>
	/// Returns the live save, so writes here change the game's state directly.
	/// </summary>
	static JsonData Save { get { return ConfigManager.DATA_GAMESAVE; } }

	// The text the versus form shows on a hero card's part.
	static string Shown(string card, string part)
	{
		// The lookup passes false to AllOfType; First throws if no Text matches both names.
		return Engine.AllOfType<Text>(false).First(t => t.name == part && t.transform.parent.name == card).text;
	}

	[Fact]
	public void AVersusRunFromTheFightScreenCountsItsPlaysWinsAndBestRound()
	{
		using (TestGame game = new TestGame())
		{
			game.Wait(2);
			Save["galaxy"]["PYRO"]["planets"]["PYRO III"]["isUnlocked"] = true;
			Save["bosses"]["Goku"]["upgrades"]["Health"] = 20;
			game.Do("FromMainMenu ChangeForm FormFight 0");
			game.Do("FormFight OpenFormVersus");
			Assert.Equal("Goku", Shown("myHero", "nameHero"));
			int myPower = int.Parse(Shown("myHero", "powerUp"));
			// The opponent is still rolling: no fight yet.
			Assert.Equal("Searching...", Shown("enemyHero", "nameHero"));
			// This click only ends the search; the scene must still be the main menu.
			game.Do("FormVersus2 OnClickFight");
			game.Wait(3);
			Assert.Equal("Main Menu", SceneManager.GetActiveScene().name);
			string enemyName = Shown("enemyHero", "nameHero");
			// Against the opponent the player's hero keeps its own upgrades
			Assert.True(int.Parse(Shown("myHero", "powerUp")) >= myPower);

			game.Do("FormVersus2 OnClickFight");
			game.Wait(3);
			Assert.Equal("Main Ingame", SceneManager.GetActiveScene().name);
			GameManager gm = game.Find<GameManager>();
			Assert.Equal(GameType.Versus, GameManager.gameType);
			Assert.Equal("Goku", gm.char0.heroStats.heroId);
			Assert.Equal(enemyName, ConfigManager.CONFIG_CHARACTERS[gm.char1.heroStats.heroId]["name"].ToString());
			// The round is ended as a win for char0; ten seconds allow the next round to load.
			gm.SetWin(gm.char0);
			game.Wait(10);
			// A won round brings the next opponent.
			Assert.Equal("Main Ingame", SceneManager.GetActiveScene().name);
			// Index 2 is the second round, and the leaderboard cache holds the same value as
			// versusScore.
			Assert.Equal(2, GameManager.versusGameIndex);
			Assert.Equal(1, Save["versusPlays"].ToInt());
			Assert.Equal(1, Save["versusWins"].ToInt());
			Assert.Equal(1, Save["versusScore"].ToInt());
			Assert.Equal(1, Save["leaderboardCache"]["versus"].ToInt());

			game.Do("GameManager OnClickQuit");
			game.Wait(10);
			Assert.Equal("Main Menu", SceneManager.GetActiveScene().name);
			// Quitting counts a second play while wins and score stay at 1.
			Assert.Equal(2, Save["versusPlays"].ToInt());
			Assert.Equal(1, Save["versusWins"].ToInt());
			Assert.Equal(1, Save["versusScore"].ToInt());
			Assert.Empty(game.Errors);
		}
	}
}
