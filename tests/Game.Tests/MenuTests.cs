/*
 * Drives whole game runs through TestGame to check menu start-up and navigation. One test adds
 * gold, then starts a second run on the first run's data folder to see the save carried over. The
 * other sends Escape, form changes and back/home commands, checking the current form after each.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class MenuTests
{
	[Fact]
	public void StartLoadsTheSaveIntoTheMainMenuAndKeepsIt()
	{
		string dir;
		using (TestGame game = new TestGame())
		{
			dir = game.dataDir;
			game.Wait(2);
			Assert.Equal("Main Menu", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
			Assert.Equal("1000", game.Find<TopBar>().textGold.text);
			ConfigManager.AddCurrency(CurrencyType.gold, 234, true);
			Assert.Empty(game.Errors);
		}
		// Reusing the folder, the save reads back 1000 + 234 = 1234 gold.
		using (TestGame again = new TestGame(null, dir))
		{
			again.Wait(2);
			Assert.Equal(1234, ConfigManager.DATA_GAMESAVE["gold"].ToInt());
			Assert.Equal("1234", again.Find<TopBar>().textGold.text);
		}
	}
}

public class NavigationTests
{
	[Fact]
	public void EscapeAsksToQuitOnTheMainMenuAndGoesBackElsewhere()
	{
		using (TestGame game = new TestGame())
		{
			game.Wait(2);
			game.Do("key Escape");
			game.Wait(0.5f);
			PopUpYesNo yesNo = game.Find<PopUpYesNo>();
			Assert.True(yesNo.gameObject.activeSelf);
			Assert.Equal("QUIT GAME", yesNo.textTitle.text);
			game.Do("PopUpYesNo ButtonNo");
			game.Wait(0.5f);
			Assert.False(Application.isQuitting);

			// Away from the main menu, Escape goes back to it instead of asking to quit.
			game.Do("FromMainMenu ChangeForm FormFight 0");
			Assert.IsType<FormFight>(GUIManager2.formCurrent);
			game.Do("key Escape");
			game.Wait(0.5f);
			Assert.IsType<FromMainMenu>(GUIManager2.formCurrent);

			game.Do("FromMainMenu ChangeForm FormFight 0");
			game.Do("FormFight ChangeForm FormChapter 0");
			// BackForm steps back one form, chapter to fight; HomeForm then returns to the menu
			// and hides the fight form.
			game.Do("TopBar BackForm");
			Assert.IsType<FormFight>(GUIManager2.formCurrent);
			game.Do("FormFight HomeForm");
			game.Wait(0.5f);
			Assert.IsType<FromMainMenu>(GUIManager2.formCurrent);
			Assert.False(game.Find<FormFight>().gameObject.activeSelf);
		}
	}
}
