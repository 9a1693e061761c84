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
		using (TestGame again = new TestGame(null, dir))
		{
			again.Wait(2);
			Assert.Equal(1234, ConfigManager.DATA_GAMESAVE["gold"].ToInt());
			Assert.Equal("1234", again.Find<TopBar>().textGold.text);
		}
	}
}
