/*
 * Drives the whole game through TestGame, one fresh game per test, to check what rewards, daily
 * quests, achievements, settings, revival and the debug unlock do to ConfigManager.DATA_GAMESAVE
 * and to the pop-ups shown. Each test first waits two seconds for startup. It then issues host
 * commands with Do or calls ConfigManager directly, and reads back the save, UI components found
 * by type and the static GameManager state. Tests that need a relaunch keep the first game's
 * dataDir and pass it to a second TestGame, so the second launch reads what the first saved. Every
 * test ends by asserting that no logged line starts with Exception or Error.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class RewardsTests
{
	/// <summary>
	/// Reads one numeric field of the live save; tests read it before and after an action, so they
	/// check only the change that action made, as with diamond + 10 below.
	/// </summary>
	static int Save(string key) { return ConfigManager.DATA_GAMESAVE[key].ToInt(); }

	/// <summary>
	/// Tests compare this value only before and after a step, never against a fixed amount.
	/// </summary>
	static int AccountExp { get { return UserStats.GetFromMyStats(UserStatType.userExp); } }

	[Fact]
	public void DailyRewardIsGrantedOnceAServerDay()
	{
		using (TestGame game = new TestGame())
		{
			game.Wait(2);
			// The baseline is taken before opening, so the check below sees only what the claim
			// itself added.
			int diamond = Save("diamond");
			game.Do("PopUpDailyRewards Open");
			// Day 1 of the first round: 10 diamonds, marked claimed and shown.
			Assert.Equal(diamond + 10, Save("diamond"));
			Assert.True(game.Find<PopUpDailyRewards>().listDailyRewards[0].imgClaimed.gameObject.activeSelf);
			// The first item of the congratulation list shows the granted amount as plain text.
			Assert.Equal("10", game.Find<PopUpCongratulation>().listRewards.items[0].txtValue.text);
			game.Do("PopUpCongratulation Close");
			game.Do("PopUpDailyRewards Close");
			// A second open on the same server day must grant nothing: diamonds stay at baseline +
			// 10, dayAmount stays 1 and the next day's slot stays unclaimed.
			game.Do("PopUpDailyRewards Open");
			Assert.Equal(diamond + 10, Save("diamond"));
			Assert.Equal(1, ConfigManager.DATA_GAMESAVE["dailyReward"]["dayAmount"].ToInt());
			Assert.False(game.Find<PopUpDailyRewards>().listDailyRewards[1].imgClaimed.gameObject.activeSelf);
			Assert.Empty(game.Errors);
		}
	}

	[Fact]
	public void StarterPackOfTheDayShowsAndTheUnpaidStoreCreditsNothing()
	{
		using (TestGame game = new TestGame())
		{
			game.Wait(2);
			// The first launch day offers the first starter pack.
			string packId = ConfigManager.DATA_GAMESAVE["promo"]["packIds"][0].ToString();
			// The name, price and two reward texts asserted below belong to this pack, so they
			// hold only while packIds[0] is starter_1.
			Assert.Equal("starter_1", packId);
			game.Do("PopUpStarterPack Show " + packId);
			game.Wait(1);
			PopUpStarterPack pack = game.Find<PopUpStarterPack>();
			Assert.Equal("Starter Pack I", pack.textName.text);
			Assert.Equal("0.99", pack.textPrice.text);
			// Hours and minutes are fixed at 23:59 while the seconds may vary, since a few seconds
			// of waiting have passed.
			Assert.Matches(@"^23:59:\d\d$", pack.textTimeCountdown.text);
			Assert.Equal(new[] { "x2000", "x50" }, pack.listReward.items.Select(i => i.txtValue.text).ToArray());
			int gold = Save("gold"), diamond = Save("diamond");
			// No payment happens in the test run, so buying must leave gold and diamonds
			// unchanged, show the failure warning and log that starter_1 was not paid.
			game.Do("PopUpStarterPack OnClickBuy");
			game.Wait(1);
			Assert.Equal(gold, Save("gold"));
			Assert.Equal(diamond, Save("diamond"));
			Assert.Equal("PURCHASE FAILED", game.Find<PopUpWarning>().textTitle.text);
			Assert.Contains(game.log, l => l.Contains("starter_1 not paid"));
			Assert.Empty(game.Errors);
		}
	}

	[Fact]
	public void DailyQuestsAdvanceFromPlayItemsAndUpgradesAndFinishTheBonus()
	{
		string dir;
		using (TestGame game = new TestGame())
		{
			// dir outlives the first game so that the second TestGame below reopens the same save
			// folder.
			dir = game.dataDir;
			game.Wait(2);
			// The first day holds the tutorial quest only, kept for ten years: no day's quests replace it.
			Assert.Equal(new[] { "tutorialQuest1" }, ConfigManager.dailyQuestsData.Keys.ToArray());
			// dailyQuestRandomTime holds DateTime ticks; a value more than nine years past today
			// shows the tutorial quest is pinned far ahead.
			Assert.True(new DateTime(ConfigManager.DATA_GAMESAVE["dailyQuestRandomTime"].ToLong()) > FirebaseMP.Today.AddYears(9));
			// A save whose quests were drawn on an earlier day.
			ConfigManager.DATA_GAMESAVE["dailyQuestRandomTime"] = FirebaseMP.Today.AddDays(-1).Ticks;
			// Saving is needed for the relaunch to read yesterday's draw time and draw a new set.
			ConfigManager.SaveGame();
		}
		using (TestGame game = new TestGame(null, dir))
		{
			game.Wait(2);
			var quests = ConfigManager.dailyQuestsData;
			// Three ordinary quests plus bonus, which needs three completed quests.
			Assert.Equal(4, quests.Count);
			Assert.Equal(3, quests["bonus"]["vars"]["times"].ToInt());
			int exp = AccountExp;
			foreach (string id in quests.Keys.Where(k => k != "bonus").ToArray())
			{
				var vars = quests[id]["vars"];
				int times = vars["times"].ToInt();
				// Each quest is met by the action its vars name. upgradeStat is upgraded times
				// times. useId items are added, then used as hero exp fragments on the first boss.
				// A gold gainId is added as currency, and any other gainId is added to the
				// inventory.
				if (vars.ContainsKey("upgradeStat"))
					for (int i = 0; i < times; i++) ConfigManager.UpdateDailyQuests_UpgradeStat(vars["upgradeStat"].ToString());
				else if (vars.ContainsKey("useId"))
				{
					ConfigManager.AddItemToInventory(vars["useId"].ToString(), times, null, true, ItemSource.GalaxyNode);
					Assert.True(ConfigManager.UseHeroExpFrag(ConfigManager.DATA_GAMESAVE["bosses"].Keys.First(), vars["useId"].ToString(), times));
				}
				else if (vars["gainId"].ToString() == "gold")
					ConfigManager.AddCurrency(CurrencyType.gold, times, true, ItemSource.GalaxyNode);
				else
					ConfigManager.AddItemToInventory(vars["gainId"].ToString(), times, null, true, ItemSource.GalaxyNode);
				// Progress is a percentage, so exactly times actions must bring it to 100.
				Assert.Equal(100, quests[id]["progress"].ToInt());
			}
			// Bonus reaches 100 from the three finished quests alone, with no action aimed at it.
			Assert.Equal(100, quests["bonus"]["progress"].ToInt());
			Assert.True(AccountExp > exp);
			Assert.Empty(game.Errors);
		}
	}

	[Fact]
	public void AFinishedDailyQuestPaysAsTheQuestsDoneNotThoseBegun()
	{
		using (TestGame game = new TestGame())
		{
			game.Wait(2);
			// A later day's quests.
			ConfigManager.DATA_GAMESAVE["dailyQuestRandomTime"] = FirebaseMP.Today.Ticks;
			ConfigManager.RandomizeDailyQuests();
			var quests = ConfigManager.dailyQuestsData;
			// Sorted by times, shortest first, so ids[2] is the quest needing the most actions.
			string[] ids = quests.Keys.Where(k => k != "bonus").OrderBy(k => quests[k]["vars"]["times"].ToInt()).ToArray();
			// The longest quest one short of done, the two others finished: the second one done pays the second quest's exp.
			ConfigManager.AdvanceDailyQuest(ids[2], quests[ids[2]]["vars"]["times"].ToInt() - 1);
			ConfigManager.AdvanceDailyQuest(ids[0], quests[ids[0]]["vars"]["times"].ToInt());
			// Read after the first finished quest, so the difference measures only the second
			// completion.
			int exp = AccountExp;
			ConfigManager.AdvanceDailyQuest(ids[1], quests[ids[1]]["vars"]["times"].ToInt());
			// The expected gain is GetAccExpAdd for doneDailyQuest at index 1; the begun but
			// unfinished ids[2] does not shift that index.
			Assert.Equal(exp + ConfigManager.GetAccExpAdd(AccountExpType.doneDailyQuest, 1), AccountExp);
			Assert.Empty(game.Errors);
		}
	}

	[Fact]
	public void AchievementReachedFromPlayShowsACornerNotification()
	{
		using (TestGame game = new TestGame())
		{
			game.Wait(2);
			int exp = AccountExp;
			// Nothing is unclaimed at start, so the true below comes from the gold grant.
			Assert.False(ConfigManager.CheckUnclaimedAchievement());
			// What a won fight pays, past the first Gold Miner level.
			ConfigManager.AddCurrency(CurrencyType.gold, 1000, true, ItemSource.GalaxyNode);
			// Progress 100 means achievementGoldMiner0 is complete after 1000 gold.
			Assert.Equal(100, ConfigManager.achievementsData["achievementGoldMiner0"]["progress"].ToInt());
			CornerNotification corner = game.Find<CornerNotification>();
			Assert.True(corner.gameObject.activeSelf);
			Assert.Equal("GOLD MINER I", corner.textContent.text);
			Assert.True(AccountExp > exp);
			Assert.True(ConfigManager.CheckUnclaimedAchievement());
			// The last hero of the galaxy defeated: the highest achievement level pays its account exp too.
			int last = ConfigManager.baseHeroIds.Length - 1;
			// The save gets a Galaxy win against the last base hero, then UpdateAchievement is
			// called with that same index; its pay must be GetAccExpAdd for doneAchievement at
			// that index.
			ConfigManager.DATA_GAMESAVE["bosses"][ConfigManager.baseHeroIds[last]]["winsAgainst"]["Galaxy"] = 1;
			exp = AccountExp;
			ConfigManager.UpdateAchievement(Achievement.achievementDefeatHero, last);
			Assert.Equal(exp + ConfigManager.GetAccExpAdd(AccountExpType.doneAchievement, last), AccountExp);
			Assert.Empty(game.Errors);
		}
	}

	[Fact]
	public void SettingsAreKeptAndItsScreensAndTrainingOpen()
	{
		string dir;
		using (TestGame game = new TestGame())
		{
			dir = game.dataDir;
			game.Wait(2);
			game.Do("PopUpSetting Open");
			PopUpSetting setting = game.Find<PopUpSetting>();
			Assert.True(setting.tBGM.isOn && setting.tSFX.isOn && setting.tHD.isOn);
			// All three toggles are turned off here; the second launch on the same dir must read
			// them back off.
			game.Do("PopUpSetting OnToggleBGM False");
			game.Do("PopUpSetting OnToggleSFX False");
			game.Do("PopUpSetting OnToggleHD False");
			game.Do("PopUpSetting OpenPopUpCredits");
			Assert.Equal("Version " + Application.version, game.Find<PopUpCredits>().txtVersion.text);
			game.Do("PopUpCredits Close");
			game.Wait(1);
			// Closing the credits must also leave the settings pop-up inactive.
			Assert.False(setting.gameObject.activeSelf);
			game.Do("PopUpUpdateLog OpenPopUp");
			PopUpUpdateLog log = game.Find<PopUpUpdateLog>();
			Assert.Equal("Galaxy", log.textTitle.text);
			// Chapter index 1 switches the update log's title from Galaxy to Arena.
			game.Do("PopUpUpdateLog ClickToChapter 1");
			Assert.Equal("Arena", log.textTitle.text);
			// On failure the message lists the logged errors.
			Assert.True(!game.Errors.Any(), string.Join("\n", game.Errors));
		}
		using (TestGame game = new TestGame(null, dir))
		{
			game.Wait(2);
			game.Do("PopUpSetting Open");
			PopUpSetting setting = game.Find<PopUpSetting>();
			Assert.False(setting.tBGM.isOn || setting.tSFX.isOn || setting.tHD.isOn);
			game.Do("PopUpSetting OpenPopUpTraining");
			game.Wait(3);
			Assert.Equal("Main Ingame", SceneManager.GetActiveScene().name);
			Assert.Equal(GameType.Training, GameManager.gameType);
			// Training enters the fight with intro map index -1, where the watch entry below gives
			// 0.
			Assert.Equal(-1, GameManager.currentIntroMapIndex);
			Assert.Empty(game.Errors);
		}
	}

	[Fact]
	public void RevivalVideoIsWatchedOnceAMatch()
	{
		using (TestGame game = new TestGame())
		{
			game.Wait(2);
			game.Do("PopUpSetting Open");
			game.Do("PopUpSetting OpenPopUpWatch");
			game.Wait(3);
			Assert.Equal(0, GameManager.currentIntroMapIndex);
			BaseCharacter hero = GameManager.instance.char0;
			// Zero health gives the revive pop-up a fallen hero to revive.
			hero.health = 0;
			game.Do("PopUpReviveAP Open");
			game.Do("PopUpReviveAP OnClickVideoReward");
			game.Wait(0.1f);
			PopUpReviveAP revive = game.Find<PopUpReviveAP>();
			// The video's revival: 40% of the hero's health (less what the fight took since).
			Assert.InRange(hero.health, hero.maxHealth * 0.3f, hero.maxHealth * 0.4f + 0.01f);
			Assert.False(revive.gameObject.activeSelf);
			// used records that this match's video revival has been spent.
			Assert.True(revive.used);
			Assert.False(game.Errors.Any(), string.Join("\n", game.Errors));
		}
	}

	[Fact]
	public void DebugUnlockWorksOnlyInATestBuild()
	{
		const string code = "5552223334441111";
		using (TestGame game = new TestGame())
		{
			try
			{
				game.Wait(2);
				game.Do("PopUpSetting Open");
				game.Do("PopUpSetting OpenPopUpTraining");
				game.Wait(3);
				GameObject debugMenu = GameManager.instance.btnDebugMenu;
				// Without the testBuild object active, the full sequence must leave the debug menu
				// hidden.
				foreach (char c in code) game.Do("TestManager OnClickSecretButton " + c);
				Assert.False(debugMenu.activeSelf);
				SceneLoadingBar.instance.testBuild.SetActive(true);
				// A sequence that differs only in its last digit must fail even in a test build.
				foreach (char c in "5552223334441112") game.Do("TestManager OnClickSecretButton " + c);
				Assert.False(debugMenu.activeSelf);
				foreach (char c in code) game.Do("TestManager OnClickSecretButton " + c);
				Assert.True(debugMenu.activeSelf);
				Assert.True(ConfigManager.isLoggedInDebug);
				Assert.Empty(game.Errors);
			}
			finally
			{
				// isLoggedInDebug is static and outlives the game, so it is reset even when an
				// assert throws, keeping later tests out of debug mode.
				ConfigManager.isLoggedInDebug = false;
			}
		}
	}
}
