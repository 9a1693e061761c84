/*
 * Plays fights through the touch pad and skill buttons with command strings, then checks health,
 * mana, cooldowns, the match log and what the save records when a match ends. StartTraining and
 * FallInGalaxy build the fight each test starts from. Try repeats an input up to ten times with a
 * second between tries, because the enemy AI can cut a move short. Results are read from
 * GameManager's two fighters, char0 for the player and char1 for the enemy, and from log lines
 * starting with "MATCH OVER".
 */
using System.Linq;
using LitJson;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class FightTests
{
	/// <summary>
	/// Starts a training match on map_0 once the menu has had two seconds, and fails at once if the
	/// match did not start.
	/// </summary>
	static TestGame StartTraining()
	{
		TestGame game = new TestGame();
		game.Wait(2);
		game.Do("GUIManager2 StartGame Training map_0");
		game.Wait(2);
		Assert.True(GameManager.isGameStarted);
		return game;
	}

	/// <summary>
	/// Runs act and then checks done, waiting one second between tries, and returns false after ten
	/// failed tries so that the caller's Assert.True reports it. done is checked straight after
	/// act, so an act whose effect needs time must wait inside itself.
	/// </summary>
	static bool Try(TestGame game, System.Action act, System.Func<bool> done)
	{
		for (int i = 0; i < 10; i++)
		{
			act();
			if (done())
				return true;
			game.Wait(1);
		}
		return false;
	}

	/// <summary>
	/// Reads, from the save, the hero's winsAgainst count for the Training mode.
	/// </summary>
	static int Wins(string heroId) { return ConfigManager.DATA_GAMESAVE["bosses"][heroId]["winsAgainst"]["Training"].ToInt(); }

	[Fact]
	public void PlayerFightsWithThePadsUntilOneFallsAndIsBackInTheMenu()
	{
		using (TestGame game = StartTraining())
		{
			GameManager gm = GameManager.instance;
			BaseCharacter me = gm.char0, enemy = gm.char1;
			string myId = me.heroStats.heroId, enemyId = enemy.heroStats.heroId;
			// Both fighters start from their final stats, at full health and mana.
			Assert.Equal(me.heroStats.finalStats[HeroStatId.Health], me.maxHealth);
			Assert.Equal(enemy.heroStats.finalStats[HeroStatId.Health], enemy.health);
			Assert.Equal(enemy.heroStats.finalStats[HeroStatId.Mana], enemy.maxMana);

			// The AI fights back, so a move it cut short is tried again.
			Assert.True(Try(game, () => game.Do("AnalogControl TouchDown 0 0"), () => me.isUsingMiniShield));
			game.Do("AnalogControl TouchUp");
			Assert.False(me.isUsingMiniShield);
			float x = 0;
			// x is captured inside each try, so the move is measured from where that try began; a
			// gain of more than one unit to the right counts as success.
			Assert.True(Try(game, () => { x = me.transform.position.x; game.Do("AnalogControl TouchDown 1 0"); game.Wait(0.2f); game.Do("AnalogControl TouchUp"); }, () => me.transform.position.x > x + 1));
			// Holding the pad up for half a second must lift the fighter off the ground.
			Assert.True(Try(game, () => { game.Do("AnalogControl TouchDown 0 1"); game.Wait(0.5f); game.Do("AnalogControl TouchUp"); }, () => me.heightLevel > 0));
			// Holding button 3 charges the first skill: a positive charge time together with spent
			// mana shows the charge began.
			Assert.True(Try(game, () => { game.Do("AnalogControlV2Right PressButton 3"); game.Wait(1); }, () => me.currentMediumChargeTime > 0 && me.mana < me.maxMana));
			game.Do("AnalogControlV2Right ReleaseButton 3");
			game.Wait(0.1f);
			// Releasing the button casts the skill, so its cooldown has started.
			Assert.True(me.CheckSkillCoolingDown(me.GetSkillDataAt(0).id));
			float enemyHealth = enemy.health;
			bool heavy = false;
			// heavy records the clip right after the press and before the wait, so a hit counts
			// only when that same try started a heavy attack.
			Assert.True(Try(game, () => { game.Do("AnalogControlV2Right PressButton 2"); game.Do("AnalogControlV2Right ReleaseButton 2"); heavy = me.currentClipName == "HeavyAttack"; game.Wait(0.5f); },
				() => heavy && enemy.health < enemyHealth));

			// Attacks every half second until the match ends, up to 400 rounds, which is about 200
			// seconds of game time.
			for (int i = 0; i < 400 && GameManager.isGameStarted; i++)
			{
				game.Do("AnalogControlV2Right PressButton 0");
				game.Do("AnalogControlV2Right ReleaseButton 0");
				game.Wait(0.5f);
			}
			Assert.True(me.health < me.maxHealth);
			Assert.True(me.isDead || enemy.isDead);
			// The log's closing words follow which fighter fell.
			bool won = enemy.isDead;
			Assert.Contains(game.log, l => l.StartsWith("MATCH OVER") && l.EndsWith(won ? "YOU WIN" : "YOU LOSE"));
			// Four seconds bring the main menu back; the match counts as played once, and a win is
			// saved against the enemy's id only if the player won.
			game.Wait(4);
			Assert.Equal("Main Menu", SceneManager.GetActiveScene().name);
			Assert.Equal(1, ConfigManager.DATA_GAMESAVE["bosses"][myId]["timesPlayed"].ToInt());
			Assert.Equal(won ? 1 : 0, Wins(enemyId));
			Assert.Empty(game.Errors);
		}
	}

	[Fact]
	public void EscapePausesTheFightAndResumesIt()
	{
		using (TestGame game = StartTraining())
		{
			GameManager gm = GameManager.instance;
			// Escape pauses the game with timeScale at 0, so five seconds of a held heavy attack
			// change neither fighter's health.
			game.Do("key Escape");
			Assert.True(gm.isPaused);
			float enemyHealth = gm.char1.health, myHealth = gm.char0.health;
			game.Do("AnalogControlV2Right PressButton 2");
			game.Wait(5);
			Assert.Equal(0f, Time.timeScale);
			Assert.Equal(enemyHealth, gm.char1.health);
			Assert.Equal(myHealth, gm.char0.health);
			game.Do("AnalogControlV2Right ReleaseButton 2");
			// A second Escape resumes at full speed, and the same button then lands a hit within a
			// second.
			game.Do("key Escape");
			Assert.False(gm.isPaused);
			Assert.Equal(1f, Time.timeScale);
			game.Do("AnalogControlV2Right PressButton 2");
			game.Wait(1);
			Assert.True(gm.char1.health < enemyHealth);
		}
	}

	[Fact]
	public void APlayerWhoFallsLosesAndTheLossIsRecorded()
	{
		using (TestGame game = StartTraining())
		{
			GameManager gm = GameManager.instance;
			BaseCharacter me = gm.char0;
			string enemyId = gm.char1.heroStats.heroId;
			// The flag is cleared first, so a true value afterwards must come from this loss.
			GameManager.showSalePopUp = false;
			// Nobody touches the controls; the loop waits up to 60 × 5 = 300 seconds for the enemy
			// to end the match.
			for (int i = 0; i < 60 && GameManager.isGameStarted; i++)
				game.Wait(5);
			Assert.True(me.isDead);
			// The log names the enemy's id with team 1, and lastGameLoserTeam records team 0, the
			// player's side.
			Assert.Contains(game.log, l => l.StartsWith("MATCH OVER: " + enemyId + " (team 1)") && l.EndsWith("YOU LOSE"));
			Assert.Equal(0, GameManager.lastGameLoserTeam);
			Assert.True(GameManager.showSalePopUp);
			// A loss adds no win against the enemy, yet the match still counts as played.
			Assert.Equal(0, Wins(enemyId));
			game.Wait(4);
			Assert.Equal("Main Menu", SceneManager.GetActiveScene().name);
			Assert.Equal(1, ConfigManager.DATA_GAMESAVE["bosses"][me.heroStats.heroId]["timesPlayed"].ToInt());
		}
	}

	// A galaxy fight the player only watches until the enemy floors its fighter and the revive offer opens.
	static TestGame FallInGalaxy()
	{
		TestGame game = new TestGame();
		game.Wait(2);
		game.Do("GUIManager2 StartGame Galaxy map_0");
		game.Wait(2);
		PopUpReviveAP popUp = GameManager.instance.popUpReviveAP;
		// Polls once a second, for up to 300 seconds, so that callers start from a dead player
		// with the revive popup open.
		for (int i = 0; i < 300 && !popUp.gameObject.activeSelf; i++)
			game.Wait(1);
		Assert.True(popUp.gameObject.activeSelf);
		Assert.True(GameManager.instance.char0.isDead);
		return game;
	}

	[Fact]
	public void AFallenGalaxyPlayerRevivesForGold()
	{
		using (TestGame game = FallInGalaxy())
		{
			GameManager gm = GameManager.instance;
			int gold = ConfigManager.DATA_GAMESAVE["gold"].ToInt();
			// The price must be positive and affordable from the starting gold, or the paid path
			// could not run.
			int price = gm.popUpReviveAP.goldPrice;
			Assert.True(price > 0 && price <= gold);
			// Paying takes exactly the price and closes the popup; a second later the fighter is
			// back at 70% of max health, compared to whole numbers, and the game runs at normal
			// speed.
			game.Do("PopUpReviveAP OnClickGold");
			Assert.Equal(gold - price, ConfigManager.DATA_GAMESAVE["gold"].ToInt());
			Assert.False(gm.popUpReviveAP.gameObject.activeSelf);
			game.Wait(1);
			Assert.False(gm.char0.isDead);
			Assert.Equal(0.7f * gm.char0.maxHealth, gm.char0.health, 0);
			Assert.True(GameManager.isGameStarted);
			Assert.Equal(1f, Time.timeScale);
		}
	}

	[Fact]
	public void AFallenGalaxyPlayerRevivesByVideo()
	{
		using (TestGame game = FallInGalaxy())
		{
			GameManager gm = GameManager.instance;
			// The video path revives the fighter as well, and no gold is checked here.
			game.Do("PopUpReviveAP OnClickVideo");
			game.Wait(1);
			Assert.False(gm.popUpReviveAP.gameObject.activeSelf);
			Assert.False(gm.char0.isDead);
			Assert.True(GameManager.isGameStarted);
		}
	}

	[Fact]
	public void TooLittleGoldIsRefusedAndCancellingTheReviveLoses()
	{
		using (TestGame game = FallInGalaxy())
		{
			GameManager gm = GameManager.instance;
			// Adds the difference so the balance becomes price − 1, one short; for example, a
			// price of 200 with 500 gold adds −301 and leaves 199.
			ConfigManager.AddCurrency(CurrencyType.gold, gm.popUpReviveAP.goldPrice - 1 - ConfigManager.DATA_GAMESAVE["gold"].ToInt(), true);
			int gold = ConfigManager.DATA_GAMESAVE["gold"].ToInt();
			game.Do("PopUpReviveAP OnClickGold");
			// The revive is refused: gold is unchanged, the popup stays open and the fighter stays
			// dead.
			Assert.Equal(gold, ConfigManager.DATA_GAMESAVE["gold"].ToInt());
			Assert.True(gm.popUpReviveAP.gameObject.activeSelf);
			Assert.True(gm.char0.isDead);
			// Cancelling ends the match as a loss and leaves the save's currentNodeDefeated false.
			game.Do("PopUpReviveAP OnClickCancel");
			Assert.Contains(game.log, l => l.StartsWith("MATCH OVER") && l.EndsWith("YOU LOSE"));
			Assert.False(ConfigManager.DATA_GAMESAVE["currentNodeDefeated"].ToBool());
			game.Wait(4);
			Assert.Equal("Main Menu", SceneManager.GetActiveScene().name);
		}
	}

	[Fact]
	public void ASkillWithTooLittleManaIsRefusedWithTheWarning()
	{
		using (TestGame game = StartTraining())
		{
			BaseCharacter me = GameManager.instance.char0;
			// Presses the first skill repeatedly, up to 120 times: check after 0.05 s, release,
			// then wait 0.55 s. The loop stops while the button is still pressed once the
			// lack-of-mana flag shows.
			for (int i = 0; i < 120; i++)
			{
				game.Do("AnalogControlV2Right PressButton 3");
				game.Wait(0.05f);
				if (me.isLackOfMana)
					break;
				game.Do("AnalogControlV2Right ReleaseButton 3");
				game.Wait(0.55f);
			}
			Assert.True(me.isLackOfMana);
			Assert.True(me.mana < me.GetSkillDataAt(0).mana);
			// The refused cast leaves the charge time below zero.
			Assert.True(me.currentMediumChargeTime < 0);
		}
	}

	[Fact]
	public void ATagTeamSendsInItsNextHeroWhenOneFalls()
	{
		using (TestGame game = new TestGame())
		{
			game.Wait(2);
			// The player's team has two heroes and the enemy's has one.
			GUIManager2.instance.StartGame(GameType.Training, "map_0", true,
				new HeroStats[] { HeroStats.GetPlayerHeroStats("Goku", GameType.Training, "Zeus"), HeroStats.GetPlayerHeroStats("Thor", GameType.Training, "Zeus") },
				new HeroStats[] { HeroStats.GetEnemyHeroStats("Zeus", GameType.Training, "Goku") });
			game.Wait(2);
			GameManager gm = GameManager.instance;
			BaseCharacter first = gm.char0;
			// The first hero falls; the match, not the hero, decides what comes next
			Engine.RunOnMainThread(() => first.Die());
			// Polls up to 30 seconds until char0 holds a different fighter.
			for (int i = 0; i < 30 && gm.char0 == first; i++)
				game.Wait(1);
			// first may already be destroyed; Unity's == treats a destroyed object as null, so
			// either state passes.
			Assert.True(first == null || first.isDead);
			Assert.Contains(game.log, l => l == "TAG IN Thor (team 0)");
			Assert.Equal("Thor", gm.char0.heroStats.heroId);
			// The incoming hero starts at full health and becomes the target of both the
			// controller and the enemy.
			Assert.Equal(gm.char0.maxHealth, gm.char0.health);
			Assert.Same(gm.char0, gm.charCtrl.targetBC);
			Assert.Same(gm.char0, gm.char1.bcEnemy);
			Assert.True(GameManager.isGameStarted);
			Assert.True(Try(game, () => { game.Do("AnalogControlV2Right PressButton 2"); game.Do("AnalogControlV2Right ReleaseButton 2"); }, () => gm.char0.currentClipName == "HeavyAttack"));
		}
	}

	[Fact]
	public void EachSkillKindChargesWithManaHitsAndCoolsDown()
	{
		using (TestGame game = new TestGame())
		{
			game.Wait(2);
			// The hero's three skills unlocked, as upgrades leave them in the save.
			for (int k = 0; k < 3; k++)
				ConfigManager.DATA_GAMESAVE["bosses"]["Goku"]["unlockSkill"][k] = true;
			game.Do("GUIManager2 StartGame Training map_0");
			game.Wait(2);
			GameManager gm = GameManager.instance;
			// The AI is disabled so that only the player's inputs act during the charges.
			gm.aiCtrl.enabled = false;
			BaseCharacter me = gm.char0, enemy = gm.char1;
			// Buttons 3, 1 and 4 aim slots 0 (throw), 2 (bomb) and 1 (kame).
			foreach (string b in new[] { "3 throw", "1 bomb", "4 kame" })
			{
				// Each entry pairs a button with the skill type expected while that button is
				// held.
				string[] parts = b.Split(' ');
				// For each skill, holding one second must spend mana and releasing starts the
				// cooldown. Three more seconds must show damage, and four more let the skill
				// settle before the next one.
				float health = enemy.health, mana = me.mana;
				game.Do("AnalogControlV2Right PressButton " + parts[0]);
				game.Wait(1);
				Assert.Equal(parts[1], me.skillDataSmall.type);
				Assert.True(me.mana < mana);
				game.Do("AnalogControlV2Right ReleaseButton " + parts[0]);
				game.Wait(0.1f);
				Assert.True(me.CheckSkillCoolingDown(me.skillDataSmall.id));
				game.Wait(3);
				// The entry string is the assert message, naming the skill that missed.
				Assert.True(enemy.health < health, b);
				game.Wait(4);
			}
		}
	}

	[Fact]
	public void AClipsPositionEventMovesTheFighterAlikeWhereTheDecimalSeparatorIsAComma()
	{
		// Keeps the current culture so finally can restore it, and builds a culture that writes
		// decimals with a comma and groups digits with a point.
		System.Globalization.CultureInfo culture = System.Globalization.CultureInfo.CurrentCulture;
		System.Globalization.CultureInfo comma = (System.Globalization.CultureInfo)System.Globalization.CultureInfo.InvariantCulture.Clone();
		comma.NumberFormat.NumberDecimalSeparator = ",";
		comma.NumberFormat.NumberGroupSeparator = ".";
		using (TestGame game = StartTraining())
		{
			BaseCharEvent ev = GameManager.instance.char0.GetComponentInChildren<BaseCharEvent>(true);
			try
			{
				// The culture is switched inside try so that finally restores it even if an assert
				// fails.
				System.Globalization.CultureInfo.CurrentCulture = comma;
				// The clip's event sends its numbers with a point, whatever the device's locale.
				Engine.RunOnMainThread(() => ev.SendMessage("SetPos", "0,0,0"));
				// The first event sets a reference point; "0,0.5,1.5" then moves the parent by
				// (−1.5, 0.5, 0), so here the third value lands on x with its sign flipped and the
				// second lands on y.
				Vector3 at = ev.transform.parent.localPosition;
				Engine.RunOnMainThread(() => ev.SendMessage("SetPos", "0,0.5,1.5"));
				Assert.Equal(at + new Vector3(-1.5f, 0.5f), ev.transform.parent.localPosition);
			}
			finally { System.Globalization.CultureInfo.CurrentCulture = culture; }
		}
	}
}
