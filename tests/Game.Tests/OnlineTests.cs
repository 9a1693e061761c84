using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using LitJson;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The online jobs over the local Firebase stand-in: players of their own data folders share one database file.
public class OnlineTests : IDisposable
{
	readonly string db = Path.Combine(Path.GetTempPath(), "game-test-db-" + Guid.NewGuid().ToString("N"), "firebase-db.json");

	// A new run of the game in a fresh data folder on the shared database; a run before it in this process is gone.
	TestGame Start(string scene = null, string dataDir = null)
	{
		Environment.SetEnvironmentVariable("FIREBASE_DB_FILE", db);
		FirebaseMP.myUser = null;
		FirebaseMP.ClearRankType();
		PopUpLeaderBoard.listUsersTop = null;
		PopUpLeaderBoard.lastTimeLoad = null;
		TestGame game = new TestGame(scene, dataDir);
		game.Wait(2);
		return game;
	}

	// The next test starts as a new process would: signed out, on its own database.
	public void Dispose()
	{
		Environment.SetEnvironmentVariable("FIREBASE_DB_FILE", null);
		FirebaseMP.myUser = null;
		FirebaseMP.ClearRankType();
		FirebaseMP.testEnabled = false;
	}

	// The player lands on the arena's planet, taps the arena, signs in with Google and takes the name.
	static void SignIn(TestGame game, string name)
	{
		ConfigManager.DATA_GAMESAVE["galaxy"]["PYRO"]["planets"]["PYRO I"]["isUnlocked"] = true;
		game.Do("FromMainMenu ChangeForm FormFight 0");
		game.Do("FormFight OpenFormArena2");
		game.Do("PopUpLoginFB LoginGoogle");
		game.Wait(1);
		game.Do("InputFieldUserName OnValueChanged \"" + name + "\"");
		game.Do("PopUpLoginFB ApplyNameAccount");
		game.Wait(1);
	}

	JsonData Db(string path)
	{
		JsonData node = JsonMapper.ToObject(File.ReadAllText(db));
		foreach (string key in path.Split('/')) node = node[key];
		return node;
	}

	// The server's data changed as its owner would change it.
	void EditDb(Action<JsonData> edit)
	{
		JsonData all = JsonMapper.ToObject(File.ReadAllText(db));
		edit(all);
		JsonWriter writer = new JsonWriter { PrettyPrint = true };
		all.ToJson(writer);
		File.WriteAllText(db, writer.ToString());
	}

	static bool Shown(TestGame game, string text)
	{
		return Engine.AllOfType<Text>(false).Any(t => t.enabled && t.text.Contains(text));
	}

	[Fact]
	public void SignInAsksANameOfAllowedLengthThenOpensTheArenaChoice()
	{
		using (TestGame game = Start())
		{
			ConfigManager.DATA_GAMESAVE["galaxy"]["PYRO"]["planets"]["PYRO I"]["isUnlocked"] = true;
			game.Do("FromMainMenu ChangeForm FormFight 0");
			game.Do("FormFight OpenFormArena2");
			Assert.True(game.Find<PopUpLoginFB>().gameObject.activeSelf);
			game.Do("PopUpLoginFB LoginFacebook");
			game.Wait(1);
			Assert.True(game.Find<PopUpLoginFB>().tabObject[1].activeSelf);
			game.Do("InputFieldUserName OnValueChanged Al");
			game.Do("PopUpLoginFB ApplyNameAccount");
			Assert.Equal("Name must be between 3 and 18 characters.", game.Find<PopUpWarning>().textMessage.text);
			game.Do("PopUpWarning Close");
			game.Do("InputFieldUserName OnValueChanged \"Ace #Pilot\"");
			game.Do("PopUpLoginFB ApplyNameAccount");
			game.Wait(1);
			Assert.True(game.Find<FormFightArena>().gameObject.activeSelf);
			Assert.False(game.Find<PopUpLoginFB>().gameObject.activeSelf);
			Assert.Equal("Ace Pilot", game.Find<TopBar>().textUserName.text);
			Assert.Equal("Ace Pilot", Db("users/" + FirebaseMP.myUser.userId + "/name").ToString());
			Assert.Equal("fb", ConfigManager.DATA_GAMESAVE["loginMethod"].ToString());
			Assert.Empty(game.Errors);
		}
	}

	// Signed in before, the game signs in again by the saved method; while the server can't be reached it fails, and the
	// choice of sign-in is offered again.
	[Fact]
	public void AFailedSignInOffersTheChoiceAgainAndStatsGoUpAsTotals()
	{
		using (TestGame game = Start())
		{
			ConfigManager.DATA_GAMESAVE["loginMethod"] = "gpgs";
			Directory.CreateDirectory(Path.GetDirectoryName(db));
			Environment.SetEnvironmentVariable("FIREBASE_DB_FILE", Path.GetDirectoryName(db));
			game.Do("PopUpGiftCode Open");
			game.Wait(1);
			PopUpLoginFB login = game.Find<PopUpLoginFB>();
			Assert.True(login.tabObject[0].activeSelf);
			Environment.SetEnvironmentVariable("FIREBASE_DB_FILE", db);
			game.Do("PopUpLoginFB LoginGoogle");
			game.Wait(1);
			Assert.True(login.tabObject[1].activeSelf);
			game.Do("InputFieldUserName OnValueChanged \"Ace Pilot\"");
			game.Do("PopUpLoginFB ApplyNameAccount");
			game.Wait(1);
			Assert.True(game.Find<PopUpGiftCode>().gameObject.activeSelf);

			// Gold Miner I and II each add account exp: the server holds the player's total.
			foreach (int gold in new[] { 1000, 9000 })
				Engine.RunOnMainThread(() => ConfigManager.AddCurrency(CurrencyType.gold, gold, true, ItemSource.GalaxyNode));
			game.Wait(1);
			Assert.Equal(UserStats.GetFromMyStats(UserStatType.userExp), Db("users/" + FirebaseMP.myUser.userId + "/userStats/userExp").ToInt());
		}
	}

	[Fact]
	public void ArenaShowsZonesAndTakesItemsTrapsLogAndRevives()
	{
		string other;
		using (TestGame b = Start())
		{
			SignIn(b, "Bob Rival");
			b.Do("FormFightArena OpenArenaSolo");
			b.Wait(3);
			other = FirebaseMP.myUser.userId;
		}
		using (TestGame game = Start())
		{
			SignIn(game, "Ace Pilot");
			game.Do("FormFightArena OpenArenaSolo");
			game.Wait(65);
			FormArena arena = game.Find<FormArena>();
			Assert.Equal(2, arena.listUser3.Length);
			Assert.Equal("2/3", arena.tableListUsers[0].amountUser.text);
			Assert.True(Shown(game, "Bob Rival"));
			Assert.Equal(ArenaState.going, FirebaseMP.myArena.GetState());

			// The prep is over: items bought for this arena are used on self, on Bob, and as a trap.
			JsonData inv = ConfigManager.DATA_GAMESAVE["arena"]["solo"]["inventory"];
			inv["hyper"] = 1; inv["weak"] = 1; inv["poison"] = 1;
			game.Do("FormArena OnSelectItem hyper");
			game.Wait(1);
			game.Do("FormArena OnSelectItem weak");
			CardUser bob = arena.listUser3.First(c => c.idAccount == other);
			Engine.RunOnMainThread(() => bob.baseUser.GetComponent<Button>().onClick.Invoke());
			game.Wait(1);
			game.Do("FormArena OnSelectItem poison");
			game.Wait(3);
			string arenaPath = "arenas/solo/" + FirebaseMP.myArena.arenaId;
			Assert.True(Db(arenaPath + "/members/" + FirebaseMP.myUser.userId + "/pbuffs").ContainsKey("hyper"));
			Assert.True(Db(arenaPath + "/members/" + other + "/nbuffs").ContainsKey("weak"));
			Assert.Equal(0, inv["hyper"].ToInt() + inv["weak"].ToInt() + inv["poison"].ToInt());
			Assert.Equal(1, Db(arenaPath + "/traps").Count);

			game.Do("FormArena OpenLogArena");
			game.Wait(1);
			Assert.Equal(3, arena.listLogs.Count);
			Assert.True(arena.factoryLog.listComponents.Count(o => o.activeSelf) >= 3);

			// A hero fallen in a fight is revived for the rank's gold.
			ConfigManager.DATA_GAMESAVE["bosses"]["Goku"]["arena"]["healthSolo"] = 0;
			Engine.RunOnMainThread(() => arena.listAllHero[0].button.onClick.Invoke());
			game.Do("FormArena ReviveHero");
			Assert.Equal(1f, ConfigManager.DATA_GAMESAVE["bosses"]["Goku"]["arena"]["healthSolo"].ToFloat());
			Assert.Equal(900, ConfigManager.DATA_GAMESAVE["gold"].ToInt());
			// The hero cards reloaded for the solo arena show its health.
			ConfigManager.DATA_GAMESAVE["bosses"][arena.listAllHero[0].idHero]["arena"]["healthSolo"] = 0.5;
			game.Do("FormArena ReloadCardHero Solo");
			Assert.Equal(0.5f, arena.listAllHero[0].healthBar.fillAmount);

			// The team arena: a team of three, edited in its pop-up.
			game.Do("FromMainMenu ChangeForm FormFightArena 0");
			game.Wait(1);
			game.Do("FormFightArena OpenArenaTeam");
			game.Wait(3);
			Assert.True(arena.gameObject.activeSelf);
			Assert.Equal(3, Db("users/" + FirebaseMP.myUser.userId + "/team/heroes").Count);
			// The form opened with no tab picked shows the one picked, also when it is picked again.
			game.Do("FormArena changeTab 0");
			game.Do("FormArena changeTab 0");
			Assert.True(arena.tabObject[0].activeSelf && !arena.tabObject[1].activeSelf);
			Assert.Empty(game.Errors);
		}
	}

	// A trap that the server refuses (the account was signed in elsewhere) is neither spent nor logged.
	[Fact]
	public void RefusedTrapKeepsTheItem()
	{
		using (TestGame game = Start())
		{
			SignIn(game, "Ace Pilot");
			game.Do("FormFightArena OpenArenaSolo");
			game.Wait(65);
			string arenaPath = "arenas/solo/" + FirebaseMP.myArena.arenaId;
			EditDb(all => all["users"][FirebaseMP.myUser.userId]["session"] = "another device");
			JsonData inv = ConfigManager.DATA_GAMESAVE["arena"]["solo"]["inventory"];
			inv["poison"] = 1;
			game.Do("FormArena OnSelectItem poison");
			game.Wait(2);
			Assert.Equal(1, inv["poison"].ToInt());
			Assert.False(Db(arenaPath).ContainsKey("logs"));
		}
	}

	// Tapping fight in the going arena finds the player's opponent, shows both sides and starts the fight; its end is
	// fought out by the game's own Die.
	static void FightArena(TestGame game, bool win)
	{
		game.Do("FormArena OnClickStartGame");
		FormVSArena vs = game.Find<FormVSArena>();
		Assert.True(WaitFor(game, () => vs.gameObject.activeSelf));
		Assert.Equal("Bob Rival", vs.emenyHero.nameHero.text);
		Assert.Equal("Ace Pilot", vs.myHero.nameHero.text);
		Assert.True(WaitFor(game, () => GameManager.isGameStarted));
		Assert.Equal(GameType.Arena, GameManager.gameType);
		GameManager.instance.aiCtrl.enabled = false;
		BaseCharacter loser = win ? GameManager.instance.char1 : GameManager.instance.char0;
		Engine.RunOnMainThread(() => loser.Die());
		Assert.True(WaitFor(game, () => UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "Main Menu"));
		game.Wait(1);
	}

	static bool WaitFor(TestGame game, Func<bool> done)
	{
		for (int i = 0; i < 40 && !done(); i++)
			game.Wait(0.5f);
		return done();
	}

	static string PointsShown(TestGame game, string name)
	{
		FormArena arena = game.Find<FormArena>();
		return arena.listUser3.First(c => c.nameUser.text == name).rankPointUser.text;
	}

	[Fact]
	public void FindMatchFightsTheOpponentAndBothArenasShowThePoints()
	{
		string bobDir;
		using (TestGame bob = Start())
		{
			bobDir = bob.dataDir;
			SignIn(bob, "Bob Rival");
			bob.Do("FormFightArena OpenArenaSolo");
			bob.Wait(3);
		}
		using (TestGame game = Start())
		{
			SignIn(game, "Ace Pilot");
			game.Do("FormFightArena OpenArenaSolo");
			game.Wait(65);
			string points = "arenas/solo/" + FirebaseMP.myArena.arenaId + "/members/" + FirebaseMP.myUser.userId + "/ammr";
			FightArena(game, true);
			Assert.Equal(30, Db(points).ToInt());
			// A lost fight takes the points a loss costs.
			game.Do("FromMainMenu ChangeForm FormFightArena 0");
			game.Do("FormFightArena OpenArenaSolo");
			game.Wait(3);
			FightArena(game, false);
			Assert.Equal(20, Db(points).ToInt());
			game.Do("FromMainMenu ChangeForm FormFightArena 0");
			game.Do("FormFightArena OpenArenaSolo");
			game.Wait(3);
			Assert.Equal("20", PointsShown(game, "Ace Pilot"));
			Assert.Empty(game.Errors);
		}
		using (TestGame bob = Start(null, bobDir))
		{
			SignIn(bob, "Bob Rival");
			bob.Do("FormFightArena OpenArenaSolo");
			bob.Wait(3);
			Assert.Equal("20", PointsShown(bob, "Ace Pilot"));
			Assert.Empty(bob.Errors);
		}
	}

	// A lasting item works for its duration: Hyper, used in the going arena, shows as the player's buff and doubles the
	// points of a won fight.
	[Fact]
	public void HyperDoublesThePointsOfAWinWhileItLasts()
	{
		using (TestGame bob = Start())
		{
			SignIn(bob, "Bob Rival");
			bob.Do("FormFightArena OpenArenaSolo");
			bob.Wait(3);
		}
		using (TestGame game = Start())
		{
			SignIn(game, "Ace Pilot");
			game.Do("FormFightArena OpenArenaSolo");
			game.Wait(65);
			string points = "arenas/solo/" + FirebaseMP.myArena.arenaId + "/members/" + FirebaseMP.myUser.userId + "/ammr";
			ConfigManager.DATA_GAMESAVE["arena"]["solo"]["inventory"]["hyper"] = 1;
			game.Do("FormArena OnSelectItem hyper");
			game.Wait(1);
			Assert.Equal("hyper", game.Find<FormArena>().listItemBuff[0].sprite.name);
			FightArena(game, true);
			Assert.Equal(60, Db(points).ToInt());
			Assert.Empty(game.Errors);
		}
	}

	// The ladder: every rank once, the player's own card (with its levels' bar) in its place, on every opening.
	[Fact]
	public void ArenaRankShowsTheLadderWithThePlayersCardInPlace()
	{
		using (TestGame game = Start())
		{
			SignIn(game, "Ace Pilot");
			string me = FirebaseMP.myUser.userId;
			EditDb(all => all["users"][me]["solo"]["rank"] = 4);
			game.Do("FormFightArena OpenArenaSolo");
			game.Wait(3);
			PopUpArenaRank ladder = game.Find<PopUpArenaRank>();
			for (int open = 0; open < 2; open++)
			{
				game.Do("FormArena ChangeFormArenaRank");
				game.Wait(1);
				Assert.Equal(new[] { "Bronze", "Silver II", "Gold", "Platinum", "Diamond" },
					ladder.listRankObj.listComponents.Select(o => o.GetComponent<CardRank>().nameRank.text));
				Transform list = ladder.listRankObj.transform;
				Assert.Equal(ladder.listRankObj.listComponents, Enumerable.Range(0, list.childCount).Select(i => list.GetChild(i).gameObject));
				Assert.Same(ladder.cardCurrent.gameObject, ladder.listRankObj.listComponents[1]);
				Assert.True(ladder.listIconRankActive[1].activeSelf);
				game.Do("PopUpArenaRank Close");
				game.Wait(1);
				Assert.False(ladder.gameObject.activeSelf);
			}
			Assert.Empty(game.Errors);
		}
	}

	// Server data written as the game's server would hold it.
	void Seed(string json)
	{
		Directory.CreateDirectory(Path.GetDirectoryName(db));
		File.WriteAllText(db, json);
	}

	[Fact]
	public void LeaderboardTabsListPlayersInOrderWithOwnRow()
	{
		Seed("{\"users\":{\"zed\":{\"name\":\"Zed Top\",\"ava\":\"0\"}},\"leaderboard\":{"
			+ string.Join(",", Enum.GetNames(typeof(LeaderboardType)).Select(t => "\"" + t + "\":{\"zed\":{\"val\":99999,\"upd\":1}}")) + "}}");
		using (TestGame game = Start())
		{
			SignIn(game, "Ace Pilot");
			game.Wait(3);
			game.Do("PopUpLeaderBoard Open");
			PopUpLeaderBoard board = game.Find<PopUpLeaderBoard>();
			for (int tab = 0; tab < 6; tab++)
			{
				game.Do("PopUpLeaderBoard OpenTab " + tab);
				for (int i = 0; i < 10 && tab < 4 && board.tableLeaderBoard[tab].myAccount.nameUser.text != "Ace Pilot"; i++)
					game.Wait(1);
				CardUser[] rows = board.tableLeaderBoard[tab].listUser.listComponents.Where(o => o.activeSelf).Select(o => o.GetComponent<CardUser>()).ToArray();
				Assert.Equal("Zed Top", rows[0].nameUser.text);
				Assert.Equal("1", rows[0].sttUser.text);
				// The arena boards hold the player once a season has ended; the others from the sign-in on.
				if (tab < 4) Assert.Equal("Ace Pilot", board.tableLeaderBoard[tab].myAccount.nameUser.text);
				if (tab < 4) Assert.Equal("Ace Pilot", rows[1].nameUser.text);
			}
			Assert.Equal("You are not yet scored. Play Team Arena to get in this leaderboard.", board.tableLeaderBoard[5].myAccount.nullUser.text);
			Assert.Empty(game.Errors);
		}
	}

	// The boards seen before are shown at once on a new menu, though players left them since.
	[Fact]
	public void LeaderboardOpensAfterAFightWhenPlayersLeftIt()
	{
		Seed("{\"users\":{\"zed\":{\"name\":\"Zed Top\",\"ava\":\"0\"},\"amy\":{\"name\":\"Amy Two\",\"ava\":\"0\"},\"bob\":{\"name\":\"Bob Low\",\"ava\":\"0\"}},"
			+ "\"leaderboard\":{\"acclevel\":{\"zed\":{\"val\":99999,\"upd\":1},\"amy\":{\"val\":50000,\"upd\":1},\"bob\":{\"val\":0,\"upd\":1}}}}");
		using (TestGame game = Start())
		{
			SignIn(game, "Ace Pilot");
			game.Wait(3);
			game.Do("PopUpLeaderBoard Open");
			game.Wait(2);
			game.Do("PopUpLeaderBoard Close");
			// Amy and Bob leave the level board; five minutes on, it is loaded again.
			EditDb(all => { JsonData board = all["leaderboard"]["acclevel"]; board.Remove("amy"); board.Remove("bob"); });
			game.Wait(301);
			game.Do("PopUpLeaderBoard Open");
			game.Wait(2);
			game.Do("PopUpLeaderBoard Close");
			game.Do("GUIManager2 StartGame Training map_0");
			game.Wait(2);
			Engine.RunOnMainThread(() => GameManager.instance.char1.Die());
			Assert.True(WaitFor(game, () => UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "Main Menu"));
			game.Wait(1);
			game.Do("PopUpLeaderBoard Open");
			game.Wait(2);
			Assert.Equal("Zed Top", game.Find<PopUpLeaderBoard>().tableLeaderBoard[0].listUser.listComponents[0].GetComponent<CardUser>().nameUser.text);
			Assert.Empty(game.Errors);
		}
	}

	[Fact]
	public void GiftCodeIsRedeemedOnceAndRefusedOtherwise()
	{
		Seed("{\"giftcodes\":{\"WELCOME\":{\"rewards\":{\"diamond\":25}}}}");
		using (TestGame game = Start())
		{
			game.Do("PopUpGiftCode Open");
			Assert.True(game.Find<PopUpLoginFB>().gameObject.activeSelf);
			Assert.False(game.Find<PopUpGiftCode>().gameObject.activeSelf);
			game.Do("PopUpLoginFB LoginGoogle");
			game.Wait(1);
			game.Do("InputFieldUserName OnValueChanged \"Ace Pilot\"");
			game.Do("PopUpLoginFB ApplyNameAccount");
			game.Wait(1);
			PopUpGiftCode gift = game.Find<PopUpGiftCode>();
			Assert.True(gift.gameObject.activeSelf);
			foreach (string code in new[] { "WELCOME", "WELCOME", "NOPE" })
			{
				gift.ifCode.text = code;
				game.Do("PopUpGiftCode OnClickOK");
				game.Wait(1);
				if (code == "NOPE") Assert.Equal("INVALID CODE", gift.txtError.text);
				else if (!gift.gameObject.activeSelf) game.Do("PopUpGiftCode Open");
				else Assert.Equal("ALREADY OWNED", gift.txtError.text);
			}
			Assert.Equal(75, ConfigManager.DATA_GAMESAVE["diamond"].ToInt());
			Assert.Empty(game.Errors);
		}
	}

	// A new player's run of the host, in a process of its own (nothing loaded before it), on the test's database: its output.
	string RunHost(string scene, string commands)
	{
		ProcessStartInfo start = new ProcessStartInfo("dotnet") { RedirectStandardInput = true, RedirectStandardOutput = true };
		start.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "Host.dll"));
		start.ArgumentList.Add(scene);
		start.Environment["GAME_DATA_DIR"] = Path.GetDirectoryName(db);
		start.Environment["FIREBASE_DB_FILE"] = db;
		using (Process host = Process.Start(start))
		{
			host.StandardInput.Write(commands);
			host.StandardInput.Close();
			string output = host.StandardOutput.ReadToEnd();
			host.WaitForExit();
			return output;
		}
	}

	[Theory]
	[InlineData("TestFirebaseMP")]
	[InlineData("TestFB")]
	public void DebugHarnessScenesStart(string scene)
	{
		string output = RunHost(scene, "wait 2\nshow\nquit\n");
		Assert.Contains("> show", output);
		Assert.DoesNotContain("Exception:", output);
		Assert.DoesNotContain("Error:", output);
	}

	// The online harness's buttons: sign-in and name, the arena (joined in Bob's once opened), a generated team, find game, a won
	// fight, the arena's finish and the database's reset.
	[Fact]
	public void TestFirebaseMPSignsInFindsAFightsAndFinishesTheArena()
	{
		using (TestGame bob = Start())
		{
			SignIn(bob, "Bob Rival");
			bob.Do("FormFightArena OpenArenaSolo");
			bob.Wait(3);
		}
		using (TestGame game = Start("TestFirebaseMP"))
		{
			TestFirebaseMP mp = game.Find<TestFirebaseMP>();
			game.Do("TestFirebaseMP OnClickLogin");
			game.Wait(1);
			game.Do("inputName set_text \"Ace Pilot\"");
			game.Do("TestFirebaseMP OnClickChangeName");
			game.Wait(2);
			Assert.Null(FirebaseMP.myArena); // nothing joins before the player opens the arena
			game.Do("TestFirebaseMP OpenFormArena 0");
			game.Wait(65);
			Assert.Equal("Welcome Ace Pilot", mp.txtDesc.text);
			game.Do("TestFirebaseMP OnClickGenTeam");
			game.Wait(2);
			game.Do("TestFirebaseMP OnClickFindGame");
			game.Wait(2);
			Assert.Equal("Bob Rival", mp.pf_names[1].text);
			string me = FirebaseMP.myUser.userId;
			string points = "arenas/solo/" + FirebaseMP.myArena.arenaId + "/members/" + me + "/ammr";
			game.Do("TestFirebaseMP OnClickFight 1");
			game.Wait(2);
			Assert.Equal(30, Db(points).ToInt());
			game.Do("TestFirebaseMP OnClickFinishArena");
			game.Wait(3);
			Assert.Equal(1, Db("users/" + me + "/solo/rank").ToInt());
			Assert.True(mp.popUpFinishArena.activeSelf);
			game.Do("TestFirebaseMP OnClickReset");
			game.Wait(1);
			Assert.Equal(0, JsonMapper.ToObject(File.ReadAllText(db)).Count);
			Assert.Empty(game.Errors);
		}
	}

	// The zone held at the season's end moves the rank up, keeps it or moves it down; the old rank's rewards for that zone
	// are paid once.
	[Theory]
	[InlineData(0, 0, 1, 400, 3)]
	[InlineData(4, 3, 4, 800, 3)]
	[InlineData(4, 9, 3, 400, 1)]
	public void SeasonEndMovesTheRankByZoneAndGrantsTheRewardsOnce(int rank, int ahead, int newRank, int gold, int rewards)
	{
		using (TestGame game = Start())
		{
			SignIn(game, "Ace Pilot");
			string me = FirebaseMP.myUser.userId;
			EditDb(all => all["users"][me]["solo"]["rank"] = rank);
			game.Do("FormFightArena OpenArenaSolo");
			game.Wait(3);
			int goldBefore = ConfigManager.DATA_GAMESAVE["gold"].ToInt();

			// Better players in the arena, and the server's clock passes the arena's end.
			EditDb(all =>
			{
				JsonData node = all["arenas"]["solo"][FirebaseMP.myArena.arenaId];
				for (int i = 0; i < ahead; i++)
					node["members"]["p" + i] = JsonMapper.ToObject("{\"name\":\"P" + i + "\",\"ava\":\"0\",\"ammr\":50,\"joined\":1}");
				foreach (string key in new[] { "prep", "going", "sum", "end" }) node[key] = DateTime.UtcNow.AddMinutes(-10).Ticks;
			});
			game.Wait(5);

			PopUpCongratulationArenaEnd end = game.Find<PopUpCongratulationArenaEnd>();
			Assert.True(end.gameObject.activeSelf);
			Assert.Equal(FirebaseMP.flatRankConfig[rank].name, end.nameRankOld.text);
			Assert.Equal(FirebaseMP.flatRankConfig[newRank].name, end.nameRankNew.text);
			Assert.Equal(rewards, end.listRewards.items.Count);
			Assert.Equal(newRank, Db("users/" + me + "/solo/rank").ToInt());
			Assert.Equal(goldBefore + gold, ConfigManager.DATA_GAMESAVE["gold"].ToInt());
			game.Do("PopUpCongratulationArenaEnd Close");
			game.Do("FromMainMenu ChangeForm FormFightArena 0");
			game.Wait(1);
			game.Do("FormFightArena OpenArenaSolo");
			game.Wait(3);
			Assert.Equal(goldBefore + gold, ConfigManager.DATA_GAMESAVE["gold"].ToInt());
			Assert.Empty(game.Errors);
		}
	}
}
