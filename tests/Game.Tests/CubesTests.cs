/*
 * Drives the cube screen through a TestGame with command strings, then checks the save's cube
 * counts and currencies after listing, buying, spinning and opening every cube. Each test builds a
 * fresh game with OpenCubes and seeds counts through the Gacha indexer, which reads and writes the
 * save's "gacha" object directly. It then switches to FormCube and taps a card with Select before
 * issuing buy or spin commands. In these tests, those commands follow the card chosen last, so the
 * order of Select and the command matters. Every test ends by asserting that game.Errors is empty.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

public class CubesTests
{
	/// <summary>
	/// Returns a new JsonGacha on each access; it holds no state, so every read and write goes
	/// straight to the save that is current at that moment.
	/// </summary>
	static JsonGacha Gacha { get { return new JsonGacha(); } }

	// The save's cube counts.
	class JsonGacha
	{
		/// <summary>
		/// The getter converts the stored value with ToInt and the setter assigns into the save's
		/// "gacha" object; tests use it both to seed counts before the screen opens and to check
		/// them afterwards.
		/// </summary>
		public int this[string id]
		{
			get { return ConfigManager.DATA_GAMESAVE["gacha"][id].ToInt(); }
			set { ConfigManager.DATA_GAMESAVE["gacha"][id] = value; }
		}
	}

	/// <summary>
	/// Starts a game and lets it run two seconds before handing it over; the caller owns the game
	/// and disposes it through its using block.
	/// </summary>
	static TestGame OpenCubes()
	{
		TestGame game = new TestGame();
		game.Wait(2);
		return game;
	}

	// Taps the cube pack's card in the list.
	static void Select(TestGame game, string idCube)
	{
		// Finds the first card whose idCube matches and invokes its button's onClick directly;
		// First throws if no card has that id, which fails the test at this step.
		game.Find<FormCube>().listTypeCube.First(c => c.idCube == idCube).GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
	}

	/// <summary>
	/// Keeps only the items active in the hierarchy, in list order, and returns their text, so
	/// inactive items are left out of the comparison.
	/// </summary>
	static string[] Shown(ListBase list)
	{
		return list.items.Where(i => i.gameObject.activeInHierarchy).Select(i => i.txtValue.text).ToArray();
	}

	[Fact]
	public void CubeListShowsThePacksWithOwnedCountsAndTheDailyCountdown()
	{
		using (TestGame game = OpenCubes())
		{
			// The counts are seeded before the screen opens, so what the screen shows comes from
			// these values.
			Gacha["gacha_silver"] = 3;
			Gacha["gacha_daily"] = 0;
			game.Do("FromMainMenu ChangeForm FormCube 0");
			game.Wait(1);
			FormCube form = game.Find<FormCube>();
			// The cards come in this fixed order, so index 1 is the daily card and index 3 the
			// silver one, as the later asserts rely on.
			Assert.Equal(new[] { "Tutorial Cube", "Daily Cube", "Bronze Cube", "Silver Cube", "Platinum Cube", "Legendary Cube" },
				form.listTypeCube.Select(c => c.nameCube.text).ToArray());
			// Silver is the active pack when the screen opens, and its seeded count of 3 is shown
			// beside it.
			Assert.Equal("Silver Cube", form.namCubeActive.text);
			Assert.Equal("3", form.amountCubeActive.text);
			Assert.True(form.openAllButton.gameObject.activeSelf);
			Assert.True(form.listTypeCube[3].noteObj.activeSelf);
			// With the daily count at 0, the daily card's info text shows a countdown rather than
			// a count.
			Assert.StartsWith("Free in ", form.listTypeCube[1].info.text);

			// Bronze holds 0 cubes, so after the tap the form shows its price of 500 and the buy
			// button.
			Select(game, "gacha_bronze");
			Assert.Equal("Bronze Cube", form.namCubeActive.text);
			Assert.Equal("0", form.amountCubeActive.text);
			Assert.Equal("500", form.costText.text);
			Assert.True(form.buyButton.gameObject.activeSelf);
			Assert.Empty(game.Errors);
		}
	}

	[Fact]
	public void BuyingCubesSpendsTheCurrencyOnlyWhenThereIsEnoughAndStorePacksNeedAPaidPurchase()
	{
		using (TestGame game = OpenCubes())
		{
			game.Do("FromMainMenu ChangeForm FormCube 0");
			game.Wait(1);
			Select(game, "gacha_bronze");
			// Opens the buy popup for the bronze pack selected just above.
			game.Do("FormCube OpenPopUpBuy");
			PopUpBuy buy = game.Find<PopUpBuy>();
			Assert.True(buy.gameObject.activeSelf);
			// Plus, plus, minus leaves a quantity of 2, priced at 2 × 500 = 1000.
			game.Do("PopUpBuy OnClickPlus");
			game.Do("PopUpBuy OnClickPlus");
			game.Do("PopUpBuy OnClickMinus");
			Assert.Equal("2", buy.ifQuantity.text);
			Assert.Equal("1000", buy.txtPrice.text);
			game.Do("PopUpBuy OnClickBuy");
			game.Wait(1);
			// Spending 1000 leaves the gold balance at 0, and bronze goes from 0 to 2, with the
			// form's count following.
			Assert.Equal(0, ConfigManager.DATA_GAMESAVE["gold"].ToInt());
			Assert.Equal(2, Gacha["gacha_bronze"]);
			Assert.Equal("2", game.Find<FormCube>().amountCubeActive.text);

			// Too little: nothing is spent, the price flashes.
			Select(game, "gacha_silver");
			game.Do("FormCube OpenPopUpBuy");
			game.Do("PopUpBuy OnClickPlus");
			// The 100-diamond price is above the balance of 50, so the buy is refused: the balance
			// and the count stay, the popup stays open and the warning tween runs.
			Assert.Equal("100", buy.txtPrice.text);
			game.Do("PopUpBuy OnClickBuy");
			Assert.Equal(50, ConfigManager.DATA_GAMESAVE["diamond"].ToInt());
			Assert.Equal(0, Gacha["gacha_silver"]);
			Assert.True(buy.isOpened);
			Assert.True(buy.twnColorWarning.enabled);
			game.Do("PopUpBuy OnClickCancel");

			// An entry sold in bundles of five: each one bought gives the bundle shown.
			Engine.RunOnMainThread(() => PopUpBuy.instance.Show(LitJson.JsonMapper.ToObject("{\"id\":\"gacha_bronze\",\"value\":10,\"currencyType\":\"diamond\",\"quantity\":5}")));
			// The entry's quantity of 5 multiplies each purchase: one plus makes 2 purchases,
			// shown as x10 at 10 diamonds each, so diamonds go from 50 to 30 and bronze from 2 to
			// 12.
			game.Do("PopUpBuy OnClickPlus");
			Assert.Equal("x10", buy.txtBundleQuantity.text);
			game.Do("PopUpBuy OnClickBuy");
			Assert.Equal(30, ConfigManager.DATA_GAMESAVE["diamond"].ToInt());
			Assert.Equal(12, Gacha["gacha_bronze"]);
			// Closes the congratulation popup before the test moves on to the legendary pack.
			game.Do("PopUpCongratulation Close");

			// A store pack: the store answers unpaid, nothing is credited.
			Select(game, "gacha_legendary");
			game.Do("FormCube OpenPopUpBuy");
			game.Do("PopUpBuy OnClickBuy");
			game.Wait(1);
			Assert.Equal(0, Gacha["gacha_legendary"]);
			// With the store answering unpaid, the count stays 0 and a PURCHASE FAILED warning is
			// shown.
			Assert.Equal("PURCHASE FAILED", game.Find<PopUpWarning>().textTitle.text);

			// The static flag is reset in finally even if a step throws, so a paid answer cannot
			// carry over into later tests in this assembly.
			StandInStore.answerPaid = true;
			try
			{
				game.Do("FormCube OpenPopUpBuy");
				game.Do("PopUpBuy OnClickBuy");
				game.Wait(1);
			}
			finally
			{
				StandInStore.answerPaid = false;
			}
			// Only the paid answer credits the single legendary cube.
			Assert.Equal(1, Gacha["gacha_legendary"]);
			Assert.Empty(game.Errors);
		}
	}

	[Fact]
	public void SpinningACubeGrantsItsRewardOnceANewHeroThenADuplicateAsExp()
	{
		using (TestGame game = OpenCubes())
		{
			// Two tutorial cubes allow two spins: the first must unlock the hero, and the second,
			// a duplicate, turns into exp.
			Gacha["gacha_tutorial"] = 2;
			game.Do("FromMainMenu ChangeForm FormCube 0");
			game.Wait(1);
			Select(game, "gacha_tutorial");
			Assert.False(ConfigManager.DATA_GAMESAVE["bosses"]["Zeus"]["unlocked"].ToBool());

			game.Do("FormCube OpenFormCubeSpin");
			game.Wait(1);
			// The reward popup opens some time after StopSpin, so the loop polls up to 100 times
			// at 0.1 s, about 10 seconds, before the asserts run.
			game.Do("FormCubeSpin StopSpin");
			PopUpCongratulation congrat = game.Find<PopUpCongratulation>();
			for (int i = 0; i < 100 && !congrat.isOpened; i++) game.Wait(0.1f);
			// By the time the reward shows, the spin form has gone back to FormCube and exactly
			// one cube has been used.
			Assert.Same(game.Find<FormCube>(), GUIManager2.formCurrent);
			Assert.True(ConfigManager.DATA_GAMESAVE["bosses"]["Zeus"]["unlocked"].ToBool());
			Assert.Equal(1, Gacha["gacha_tutorial"]);
			Assert.Equal(new[] { "Zeus" }, Shown(congrat.listRewards));
			// Closed by the player, it stays closed: the spin completes once.
			game.Do("PopUpCongratulation Close");
			game.Wait(1);
			Assert.False(congrat.isOpened);

			game.Do("FormCube OpenFormCubeSpin");
			game.Wait(1);
			game.Do("FormCubeSpin StopSpin");
			// The second spin gets a fixed eight-second wait instead of polling; afterwards the
			// count is 0 and the duplicate has paid out as 30 exp.
			game.Wait(8);
			Assert.Equal(0, Gacha["gacha_tutorial"]);
			Assert.Equal(30, ConfigManager.DATA_GAMESAVE["bosses"]["Zeus"]["exp"].ToInt());
			// Two log lines with this prefix, one per spin, show that neither spin was granted
			// twice.
			Assert.Equal(2, game.log.Count(l => l.StartsWith("Đã nhận thưởng")));
			Assert.Empty(game.Errors);
		}
	}

	[Fact]
	public void OpenAllOpensEveryOwnedCubeAndSumsTheRewards()
	{
		using (TestGame game = OpenCubes())
		{
			// Gold is read before the screen opens so the final balance can be checked against the
			// gold the summary lists.
			Gacha["gacha_bronze"] = 4;
			int gold = ConfigManager.DATA_GAMESAVE["gold"].ToInt();
			game.Do("FromMainMenu ChangeForm FormCube 0");
			game.Wait(1);
			Select(game, "gacha_bronze");
			game.Do("FormCube OpenAll");
			// Polls once a second, up to 40 tries, until every bronze cube is spent, then waits
			// two more seconds for the summary popup.
			for (int i = 0; i < 40 && Gacha["gacha_bronze"] > 0; i++)
				game.Wait(1);
			game.Wait(2);
			FormCube form = game.Find<FormCube>();
			Assert.Equal(0, Gacha["gacha_bronze"]);
			Assert.True(form.popupSummaryOpenAll.activeSelf);
			ListItemIcon[] summary = form.factoryRewardSummaryOpenAll.listComponents.Where(o => o.activeSelf).Select(o => o.GetComponent<ListItemIcon>()).ToArray();
			// Each distinct reward key gets one active summary row, so the two counts must match.
			Assert.Equal(form.listRewardsOpenAll.Count, summary.Length);
			// Gold may be absent from the rewards, and then the balance must be unchanged.
			int goldWon = form.listRewardsOpenAll.ContainsKey("gold") ? form.listRewardsOpenAll["gold"].amountMoney : 0;
			Assert.Equal(gold + goldWon, ConfigManager.DATA_GAMESAVE["gold"].ToInt());
			game.Do("FormCube ClosePopupSummaryOpenAll");
			Assert.False(form.popupSummaryOpenAll.activeSelf);
			Assert.DoesNotContain(summary, s => s.gameObject.activeInHierarchy);
			Assert.Empty(game.Errors);
		}
	}
}
