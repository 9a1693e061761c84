using UnityEngine;
using Xunit;

public class UltimateTests
{
	// A training fight of hero against enemy, with the hero's skills, True Form and Sonic Blast unlocked or locked in
	// the save, and the enemy's AI off.
	static TestGame StartFight(string hero, string enemy, bool unlocked)
	{
		TestGame game = new TestGame();
		game.Wait(2);
		LitJson.JsonData boss = ConfigManager.DATA_GAMESAVE["bosses"][hero];
		for (int k = 0; k < 3; k++)
			boss["unlockSkill"][k] = true;
		boss["isTransUnlocked"] = unlocked;
		boss["isSonicBlastUnlocked"] = unlocked;
		Fight(game, hero, enemy);
		return game;
	}

	static void Fight(TestGame game, string hero, string enemy)
	{
		GUIManager2.instance.StartGame(GameType.Training, "map_0", false,
			new[] { HeroStats.GetPlayerHeroStats(hero, GameType.Training, enemy) }, new[] { HeroStats.GetEnemyHeroStats(enemy, GameType.Training, hero) });
		game.Wait(2);
		Assert.True(GameManager.isGameStarted);
		GameManager.instance.aiCtrl.enabled = false;
	}

	static void Tap(TestGame game, int button)
	{
		game.Do("AnalogControlV2Right PressButton " + button);
		game.Do("AnalogControlV2Right ReleaseButton " + button);
	}

	[Fact]
	public void EachHerosUltimateFiresInTrueFormAndStrikesTheEnemy()
	{
		// Hero, the pad button of the slot that holds the ultimate (4: slot 1, 1: slot 2), and its skill.
		foreach (string[] u in new[] { new[] { "Goku", "4", "Ulti Fire0" }, new[] { "Ice1", "4", "Ulti Ice1" }, new[] { "Blood1", "4", "Ulti Blood1" },
			new[] { "Dark1", "1", "Ulti Dark1" }, new[] { "Hulk", "1", "Ulti Toxic0" }, new[] { "Zeus", "1", "Ulti Zeus" } })
		{
			using (TestGame game = StartFight(u[0], "Frieza", true))
			{
				BaseCharacter me = GameManager.instance.char0, enemy = GameManager.instance.char1;
				// The charge the hero's hits have filled
				me.ultiCharge = 1f;
				Tap(game, 5);
				Assert.True(me.isOnTrans, u[0]);
				game.Wait(1.2f);
				float health = enemy.health, mana = me.mana;
				game.Do("AnalogControlV2Right PressButton " + u[1]);
				Assert.Equal(u[2], me.skillDataSmall.id);
				Assert.True(me.mana < mana);
				game.Wait(1);
				game.Do("AnalogControlV2Right ReleaseButton " + u[1]);
				bool hooked = false, knockedDown = false, captured = false;
				for (int i = 0; i < 30; i++)
				{
					game.Wait(0.1f);
					hooked |= enemy.hookedByEnemy;
					knockedDown |= enemy.isKnockdown;
					captured |= enemy.currentCapturedDuration > 0;
				}
				Assert.True(enemy.health < health, u[0]);
				// The ice hook pulls the enemy in, and its follow-up (sent by the hero's clip) knocks it down; Zeus's cage holds it.
				if (u[0] == "Ice1")
					Assert.True(hooked && knockedDown);
				if (u[0] == "Zeus")
					Assert.True(captured);
				Assert.Empty(game.Errors);
			}
		}
	}

	[Fact]
	public void TrueFormAndSonicBlastWorkOnceUnlockedAndAreRefusedWhileLocked()
	{
		using (TestGame game = StartFight("Goku", "Frieza", false))
		{
			BaseCharacter me = GameManager.instance.char0;
			me.ultiCharge = 1f;
			Tap(game, 5);
			Assert.False(me.isOnTrans);
			float mana = me.mana;
			Tap(game, 6);
			Assert.True(me.mana >= mana);
			Assert.NotEqual("SonicBlast", me.currentClipName);
		}
		using (TestGame game = new TestGame())
		{
			// Upgrades bought up to the True Form's and the Sonic Blast's needs unlock them when the hero's skills are shown.
			game.Wait(2);
			foreach (string stat in new[] { "Health", "Melee", "Spell", "Mana" })
				ConfigManager.DATA_GAMESAVE["bosses"]["Goku"]["upgrades"][stat] = 20;
			game.Do("FromMainMenu ChangeForm FormHero 0");
			game.Wait(0.5f);
			game.Do("FormHero OpenFormPowerUp");
			game.Wait(0.5f);
			Assert.True(ConfigManager.DATA_GAMESAVE["bosses"]["Goku"]["isTransUnlocked"].ToBool());
			Assert.True(ConfigManager.DATA_GAMESAVE["bosses"]["Goku"]["isSonicBlastUnlocked"].ToBool());
			Fight(game, "Goku", "Frieza");
			BaseCharacter me = GameManager.instance.char0, enemy = GameManager.instance.char1;
			// Not quite a full charge: refused, until a beam that strikes the enemy fills it.
			me.ultiCharge = 0.98f;
			Tap(game, 5);
			Assert.False(me.isOnTrans);
			float health = enemy.health;
			game.Do("AnalogControlV2Right PressButton 4");
			game.Wait(1);
			game.Do("AnalogControlV2Right ReleaseButton 4");
			game.Wait(2);
			Assert.True(enemy.health < health);
			Assert.Equal(1f, me.ultiCharge);
			Tap(game, 5);
			Assert.True(me.isOnTrans);
			Assert.Equal(0f, me.ultiCharge);
			Assert.Equal("Ulti Fire0", me.GetSkillIdAt(1));

			// Up to the enemy, then the blast knocks it down for half the mana bar, once per cooldown.
			for (int i = 0; i < 10 && enemy.isKnockdown; i++)
				game.Wait(0.5f);
			Assert.False(enemy.isKnockdown);
			for (int i = 0; i < 10 && Mathf.Abs(enemy.transform.position.x - me.transform.position.x) > 3; i++)
			{
				game.Do("AnalogControl TouchDown 1 0");
				game.Wait(0.2f);
				game.Do("AnalogControl TouchUp");
				game.Wait(0.3f);
			}
			float mana = me.mana;
			Tap(game, 6);
			Assert.InRange(me.mana, mana - me.maxMana * me.sonicBlastManaCost, mana - me.maxMana * me.sonicBlastManaCost + 1);
			Assert.True(enemy.isKnockdown);
			mana = me.mana;
			Tap(game, 6);
			Assert.True(me.mana >= mana);

			// The form lasts its time, then the slot is back to its own skill.
			game.Wait(me.transDuration);
			Assert.False(me.isOnTrans);
			Assert.Equal("Kame 1", me.GetSkillIdAt(1));
			Assert.Empty(game.Errors);
		}
	}
}
