/*
 * Tests that drive the campaign through TestGame by sending it strings such as "FormFight
 * OpenFormGalaxy2" with Do and letting it run with Wait. Each test builds its own game in a using
 * block. It seeds progress by writing straight into the live save data, then checks form texts,
 * which objects are active and the save fields the game wrote. Each test ends by asserting that
 * game.Errors is empty and prints those errors if not. WinFight is the shared step that ends a
 * match and returns to the menu between landing steps.
 */
using System.Linq;
using LitJson;
using UnityEngine;
using Xunit;

public class CampaignTests
{
	/// <summary>
	/// This is the game's live save object, so a write through it changes what the next form reads,
	/// with no save or reload in between.
	/// </summary>
	static JsonData Save { get { return ConfigManager.DATA_GAMESAVE; } }
	/// <summary>
	/// Planets are looked up by name here; the chapter test below indexes the planets object by
	/// position instead.
	/// </summary>
	static JsonData Planet(string star, string planet) { return Save["galaxy"][star]["planets"][planet]; }

	// Wins the fight that is on as the game's own end of a match does, and waits for the menu to come back.
	static void WinFight(TestGame game)
	{
		// The scene check comes first, so a node click that failed to start a fight fails here
		// rather than at a later assertion.
		game.Wait(3);
		Assert.Equal("Main Ingame", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
		GameManager gm = game.Find<GameManager>();
		// SetWin is handed char0, and the wait that follows lets the game's own end of match load
		// the menu scene again.
		gm.SetWin(gm.char0);
		game.Wait(10);
		Assert.Equal("Main Menu", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
	}

	[Fact]
	public void FightHubTellsWhyModesAreLockedAndGalaxyLeadsToTheChapters()
	{
		using (TestGame game = new TestGame())
		{
			game.Wait(2);
			game.Do("FromMainMenu ChangeForm FormFight 0");
			game.Do("FormFight OpenFormVersus");
			// Each locked mode shows a warning naming the planet it needs: Versus names PYRO III.
			Assert.Contains("PYRO III", game.Find<PopUpWarning>().textMessage.text);
			game.Do("FormFight OpenFormArena2");
			Assert.Contains("PYRO I\"", game.Find<PopUpWarning>().textMessage.text);
			Assert.False(game.Find<FormFightArena>().gameObject.activeSelf);

			// A TERRA II boss kill and a killed final boss are set first, and with them the galaxy
			// button opens the chapter list.
			Planet("TERRA", "TERRA II")["bossKills"] = 1;
			Save["galaxy"]["TERRA"]["finalBossKilled"] = true;
			game.Do("FormFight OpenFormGalaxy2");
			game.Wait(1);
			Assert.True(game.Find<FormChapter>().gameObject.activeSelf);
			Assert.False(game.Errors.Any(), string.Join("\n", game.Errors));
		}
	}

	[Fact]
	public void ACompletedChapterPaysOnceAndOpensItsPlanets()
	{
		using (TestGame game = new TestGame())
		{
			game.Wait(2);
			// Row p lists the nodes written as defeated on planet p: 2, 4 and 3 nodes for planets
			// 0, 1 and 2, which the chapter shows as 100%.
			string[][] defeated = { new[] { "Node1", "Boss" }, new[] { "Node1", "Node2", "Node3", "Boss" }, new[] { "Node1", "Node2", "Boss" } };
			for (int p = 0; p < 3; p++)
				foreach (string node in defeated[p]) Save["galaxy"]["TERRA"]["planets"][p]["defeatedEnemies"].Add(node);

			game.Do("FromMainMenu ChangeForm FormChapter 0");
			game.Wait(1);
			FormChapter form = game.Find<FormChapter>();
			Chapter terra = form.listChapter.listComponents[0].GetComponent<Chapter>();
			Assert.Equal("100%", terra.textProgressionRate.text);
			Assert.True(terra.completedObj.activeSelf);
			Assert.Equal(1500, Save["gold"].ToInt());
			Assert.Equal(70, Save["diamond"].ToInt());
			// Finishing the first chapter's planets still leaves the second chapter locked; the
			// star boss test below is the one that opens it.
			Assert.True(form.listChapter.listComponents[1].GetComponent<Chapter>().lockObj.activeSelf);

			// Leaving and reopening the chapter form must not pay the completion reward again, so
			// the gold stays at 1500.
			game.Do("FromMainMenu ChangeForm FormFight 0");
			game.Do("FromMainMenu ChangeForm FormChapter 0");
			game.Wait(1);
			Assert.Equal(1500, Save["gold"].ToInt());

			game.Do("FormChapter ClickToChapter 0");
			game.Wait(1);
			FormPlanet planets = game.Find<FormPlanet>();
			Assert.True(planets.gameObject.activeSelf);
			Assert.Equal("TERRA II", planets.listPlanet.listComponents[0].GetComponent<Planet>().txtNamePlanet.text);
			Assert.Equal("3/3", planets.listPlanet.listComponents[0].GetComponent<Planet>().txtDefeatEnemy.text);
			Assert.False(game.Errors.Any(), string.Join("\n", game.Errors));
		}
	}

	[Fact]
	public void WinningTheNodesOfAPlanetMovesThePathAndConquersIt()
	{
		using (TestGame game = new TestGame())
		{
			game.Wait(2);
			// Node2 goes only into defeatedEnemies and not everDefeatedEnemies. After Node1 and
			// Boss are won, the latter is expected to hold 2 entries.
			Planet("TERRA", "TERRA II")["defeatedEnemies"].Add("Node2"); // from an earlier landing
			game.Do("FromMainMenu ChangeForm FormChapter 0");
			game.Wait(1);
			game.Do("FormChapter ClickToChapter 0");
			game.Wait(1);
			game.Do("FormPlanet SelectPlanet 2");
			game.Do("PopUpQuestionLand ButtonYes");
			Assert.True(game.Find<FormLanding>().gameObject.activeSelf);
			// Both clicks go to the same node before WinFight, which then requires the game to be
			// in the fight scene.
			game.Do("FormLanding ClickToNode Node1");
			game.Do("FormLanding ClickToNode Node1");
			WinFight(game);
			Assert.Equal("Node1", Save["playerLocation"].ToString());
			// The path entry records the step from Start to the node just won.
			Assert.True(Planet("TERRA", "TERRA II")["currentPath"].ContainsString("Start:Node1"));

			game.Do("FromMainMenu ChangeForm FormFight 0");
			game.Do("FormFight OpenFormGalaxy2");
			// Reopening the galaxy goes back to the landing, and its progress text counts the one
			// node won on this landing.
			Assert.Contains("This landing: 1", game.Find<FormLanding>().txtProgress.text);
			game.Do("FormLanding ClickToNode Boss");
			game.Do("FormLanding ClickToNode Boss");
			WinFight(game);
			JsonData planet = Planet("TERRA", "TERRA II");
			Assert.True(planet["isConquered"].ToBool());
			Assert.Equal(1, planet["bossKills"].ToInt());
			Assert.Equal(2, planet["everDefeatedEnemies"].Count);
			Assert.True(Planet("TERRA", "TERRA I")["isUnlocked"].ToBool());
			// Conquering the planet clears currentPlanet, and after reopening the planets form
			// justCompletedPlanet is also expected to be empty.
			Assert.Equal(string.Empty, Save["currentPlanet"].ToString());

			game.Do("FromMainMenu ChangeForm FormFight 0");
			game.Do("FormFight OpenFormGalaxy2");
			game.Wait(1);
			Assert.True(game.Find<FormPlanet>().gameObject.activeSelf);
			Assert.Equal(string.Empty, Save["justCompletedPlanet"].ToString());
			Assert.False(game.Errors.Any(), string.Join("\n", game.Errors));
		}
	}

	[Fact]
	public void AnomalyScanFindsAPlanetToLandOnAndItsCooldownCostsDiamonds()
	{
		using (TestGame game = new TestGame())
		{
			game.Wait(2);
			Planet("PYRO", "PYRO II")["isUnlocked"] = true;
			game.Do("FromMainMenu ChangeForm FormChapter 0");
			game.Wait(1);
			FormChapter form = game.Find<FormChapter>();
			Assert.Equal("READY", form.txtBtnScan.text);
			game.Do("FormChapter OnClickScan");
			game.Do("FormChapter OnFinishScan");
			PopUpScan scan = game.Find<PopUpScan>();
			Assert.True(scan.gameObject.activeSelf);
			Assert.Contains("ANOMALY DETECTED", scan.txtTitle.text);
			// The finished scan counts toward today's scans and leaves the scan button waiting and
			// not clickable.
			Assert.Equal(1, Save["TX_scansToday"].ToInt());
			Assert.NotEqual("READY", form.txtBtnScan.text);
			Assert.False(form.btnScan.interactable);

			game.Do("PopUpScan OnClickAnswer True");
			Assert.True(game.Find<PopUpQuestionLand>().btnExplore.gameObject.activeSelf);
			game.Do("PopUpQuestionLand ButtonExplore");
			// Taking the anomaly and choosing Explore starts a match of the Scanned type, and
			// winning it clears TX_location.
			Assert.Equal(GameType.Scanned, GameManager.gameType);
			WinFight(game);
			Assert.Equal(string.Empty, Save["TX_location"].ToString());

			game.Do("FromMainMenu ChangeForm FormChapter 0");
			game.Wait(1);
			form = game.Find<FormChapter>();
			Assert.False(form.btnScan.interactable);
			game.Do("FormChapter OnClickRefreshScan");
			// The first refresh leaves 30 diamonds and makes the scan ready again.
			Assert.Equal(30, Save["diamond"].ToInt());
			Assert.Equal("READY", form.txtBtnScan.text);

			game.Do("FormChapter OnClickScan");
			game.Do("FormChapter OnFinishScan");
			game.Do("PopUpScan OnClickAnswer False");
			// Taking 25 leaves 30 - 25 = 5, which is below the 30 the second refresh needs, so the
			// balance stays 5 and a yes/no pop-up leads to the store.
			ConfigManager.AddCurrency(CurrencyType.diamond, -25); // the second refresh costs 30
			game.Do("FormChapter OnClickRefreshScan");
			Assert.Equal(5, Save["diamond"].ToInt());
			Assert.True(game.Find<PopUpYesNo>().gameObject.activeSelf);
			game.Do("PopUpYesNo ButtonYes");
			Assert.True(game.Find<PopUpStore>().gameObject.activeSelf);
			Assert.False(game.Errors.Any(), string.Join("\n", game.Errors));
		}
	}

	[Fact]
	public void BackFromTheCubesTheScannedPlanetStillOffersItsAnomaly()
	{
		using (TestGame game = new TestGame())
		{
			game.Wait(2);
			game.Do("FromMainMenu ChangeForm FormChapter 0");
			game.Wait(1);
			game.Do("FormChapter OnClickScan");
			game.Do("FormChapter OnFinishScan");
			game.Do("PopUpScan OnClickAnswer False");
			// Declining keeps the scanned location. The planet opened next, planet 2 of chapter 0,
			// is expected to offer Explore.
			Assert.Equal("0_2", Save["TX_location"].ToString());
			game.Do("FormChapter ClickToChapter 0");
			game.Wait(1);
			game.Do("FormPlanet SelectPlanet 2");
			Assert.True(game.Find<PopUpQuestionLand>().btnExplore.gameObject.activeSelf);
			game.Do("PopUpQuestionLand ChangeFormCube");
			game.Wait(1);
			// Returning from the cube form must bring back the land pop-up with its team editor
			// and the Explore button still shown.
			game.Do("TopBar BackForm");
			game.Wait(1);
			PopUpQuestionLand land = game.Find<PopUpQuestionLand>();
			Assert.True(land.teamEditObj.activeSelf);
			Assert.True(land.btnExplore.gameObject.activeSelf);
			Assert.False(game.Errors.Any(), string.Join("\n", game.Errors));
		}
	}

	[Fact]
	public void LeavingAPlanetClearsItsPathAndGoesBackToThePlanets()
	{
		using (TestGame game = new TestGame())
		{
			game.Wait(2);
			game.Do("FromMainMenu ChangeForm FormFight 0");
			game.Do("FormFight OpenFormGalaxy2");
			// On a fresh save the galaxy button opens the landing straight away, and after Node2
			// is won the path holds one entry.
			game.Do("FormLanding ClickToNode Node2");
			game.Do("FormLanding ClickToNode Node2");
			WinFight(game);
			Assert.Equal(1, Planet("TERRA", "TERRA II")["currentPath"].Count);

			game.Do("FromMainMenu ChangeForm FormFight 0");
			game.Do("FormFight OpenFormGalaxy2");
			// Leaving the planet empties its path and clears currentPlanet, and the planets form
			// is shown again.
			game.Do("FormLanding OpenPopUpLeavePlanet");
			game.Do("PopUpLeavePlanet ButtonYes");
			game.Wait(1);
			Assert.True(game.Find<FormPlanet>().gameObject.activeSelf);
			Assert.Equal(0, Planet("TERRA", "TERRA II")["currentPath"].Count);
			Assert.Equal(string.Empty, Save["currentPlanet"].ToString());
			Assert.False(game.Errors.Any(), string.Join("\n", game.Errors));
		}
	}

	[Fact]
	public void TheStarBossOpensTheNextSystem()
	{
		using (TestGame game = new TestGame())
		{
			game.Wait(2);
			// With a TERRA II boss kill and TERRA PRIME unlocked, planet 0 is selected twice and
			// the landing is confirmed, which is expected to open the star boss landing.
			Planet("TERRA", "TERRA II")["bossKills"] = 1;
			Planet("TERRA", "TERRA PRIME")["isUnlocked"] = true;
			game.Do("FromMainMenu ChangeForm FormFight 0");
			game.Do("FormFight OpenFormGalaxy2");
			game.Do("FormPlanet SelectPlanet 0");
			game.Do("FormPlanet SelectPlanet 0");
			game.Do("PopUpQuestionLand ButtonYes");
			Assert.Equal("STAR BOSS - TERRA", game.Find<FormLanding>().txtPlanetName.text);
			game.Do("FormLanding ClickToNode Node1");
			game.Do("FormLanding ClickToNode Node1");
			WinFight(game);
			game.Do("FromMainMenu ChangeForm FormFight 0");
			game.Do("FormFight OpenFormGalaxy2");
			game.Do("FormLanding ClickToNode Boss");
			game.Do("FormLanding ClickToNode Boss");
			WinFight(game);
			// Beating the star boss marks TERRA's final boss as killed and unlocks the PYRO system
			// and PYRO III, so the second chapter's lock is hidden.
			Assert.True(Save["galaxy"]["TERRA"]["finalBossKilled"].ToBool());
			Assert.True(Save["galaxy"]["PYRO"]["isUnlocked"].ToBool());
			Assert.True(Planet("PYRO", "PYRO III")["isUnlocked"].ToBool());

			game.Do("FromMainMenu ChangeForm FormFight 0");
			game.Do("FormFight OpenFormGalaxy2");
			game.Wait(1);
			Assert.False(game.Find<FormChapter>().listChapter.listComponents[1].GetComponent<Chapter>().lockObj.activeSelf);
			Assert.False(game.Errors.Any(), string.Join("\n", game.Errors));
		}
	}
}
