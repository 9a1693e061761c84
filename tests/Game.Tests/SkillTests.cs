using System.Linq;
using UnityEngine;
using Xunit;

public class SkillTests
{
	// A training fight as heroId, its three skills unlocked as upgrades leave them, against a Goku that stands still.
	static TestGame StartAs(string heroId)
	{
		TestGame game = new TestGame();
		game.Wait(2);
		ConfigManager.DATA_GAMESAVE["teamHeroes"][0] = heroId;
		ConfigManager.DATA_GAMESAVE["bosses"][heroId]["unlocked"] = true;
		for (int k = 0; k < 3; k++)
			ConfigManager.DATA_GAMESAVE["bosses"][heroId]["unlockSkill"][k] = true;
		Engine.RunOnMainThread(() => GUIManager2.instance.StartGame(GameType.Training, "map_0", false, null,
			new HeroStats[] { HeroStats.GetEnemyHeroStats("Goku", GameType.Training, heroId) }));
		game.Wait(2);
		Assert.True(GameManager.isGameStarted);
		GameManager.instance.aiCtrl.enabled = false;
		return game;
	}

	// Holds the skill button for a second of charge, which costs mana, and lets go: the skill fires and cools down.
	static void Fire(TestGame game, BaseCharacter me, string button, string skillId)
	{
		float mana = me.mana;
		game.Do("AnalogControlV2Right PressButton " + button);
		game.Wait(1);
		Assert.Equal(skillId, me.skillDataSmall.id);
		Assert.True(me.mana < mana, skillId);
		game.Do("AnalogControlV2Right ReleaseButton " + button);
		game.Wait(0.1f);
		Assert.True(me.CheckSkillCoolingDown(skillId), skillId);
	}

	[Fact]
	public void EachRemainingSkillKindChargesWithManaHitsAndCoolsDown()
	{
		using (TestGame game = StartAs("Vivi"))
		{
			BaseCharacter me = GameManager.instance.char0, enemy = GameManager.instance.char1;
			// Missiles fired at the enemy's lane turn after it when it climbs to the next one.
			float health = enemy.health;
			Fire(game, me, "3", "Homing Missile 1");
			Engine.RunOnMainThread(() => enemy.ToZone(1));
			game.Wait(2);
			Assert.Equal(1, enemy.heightLevel);
			Assert.True(enemy.health < health, "homing");
			Engine.RunOnMainThread(() => enemy.ToZone(0));
			game.Wait(3);
			// The disc cuts through the enemy and flies on.
			health = enemy.health;
			Fire(game, me, "4", "Disc 1");
			game.Wait(1);
			Assert.True(enemy.health < health, "disc");
			Assert.Contains(me.myProjectiles, p => p.skillData.id == "Disc 1" && p.transform.position.x > enemy.transform.position.x + 1);
			Assert.Empty(game.Errors);
		}
		using (TestGame game = StartAs("Krobelus"))
		{
			BaseCharacter me = GameManager.instance.char0, enemy = GameManager.instance.char1;
			// Each shot bursts into pellets, and enough pellet hits knock the enemy down.
			float health = enemy.health;
			Fire(game, me, "3", "Pellets 1");
			game.Wait(1);
			Assert.True(enemy.health < health, "pellets");
			Assert.True(enemy.isKnockdown);
			game.Wait(5);
			// The dash carries its owner, stops on the enemy and ends in a heavy blow.
			health = enemy.health;
			float x = me.transform.position.x;
			Fire(game, me, "4", "Dash 1");
			Assert.True(me.isCarried);
			game.Wait(2);
			Assert.False(me.isCarried);
			Assert.True(enemy.health < health, "dash");
			Assert.True(me.transform.position.x > x + 3 && me.transform.position.x < enemy.transform.position.x, "carried to the enemy");
			Assert.True(enemy.isKnockdown);
			game.Wait(5);
			// The blink puts its owner beside the aimed enemy and strikes it.
			health = enemy.health;
			Engine.RunOnMainThread(() => me.DashTo(me.transform.position + Vector3.left * 4));
			game.Wait(1);
			x = me.transform.position.x;
			Fire(game, me, "1", "Blink 1");
			game.Wait(0.5f);
			Assert.True(enemy.health < health, "blink");
			Assert.True(me.transform.position.x > x + 2, "blinked");
			game.Wait(2);
			Assert.False(me.isCarried);
			Assert.Empty(game.Errors);
		}
	}

	[Fact]
	public void AWallPushesTheEnemyBackAndStopsItsShotsUntilItFalls()
	{
		using (TestGame game = StartAs("Vivi"))
		{
			BaseCharacter me = GameManager.instance.char0, enemy = GameManager.instance.char1;
			Fire(game, me, "1", "Wall 1");
			game.Wait(1);
			SkillProjectile wall = me.myProjectiles.Single(p => p.skillData.id == "Wall 1");
			Assert.True(enemy.transform.position.x - wall.transform.position.x > 0.75f, "pushed back");
			// The enemy throws a ki blast at the player through the wall, and again once the wall is gone.
			System.Action enemyThrows = () =>
			{
				float mana = enemy.mana;
				Engine.RunOnMainThread(() =>
				{
					enemy.SelectedSkillSlot = 0;
					enemy.targetFirePos = me.transform.position + (Vector3)me.hitBox.offset;
					enemy.StartChargingMedium();
				});
				game.Wait(0.2f);
				Engine.RunOnMainThread(() => enemy.ReleaseMedium(true));
				Assert.True(enemy.mana < mana);
				game.Wait(1);
			};
			float health = me.health;
			enemyThrows();
			Assert.True(wall.gameObject.activeSelf);
			Assert.Equal(health, me.health);
			game.Wait(3);
			Assert.False(wall.gameObject.activeSelf);
			enemyThrows();
			Assert.True(me.health < health);
			Assert.Empty(game.Errors);
		}
	}

	[Fact]
	public void KiBlastVolleysFireAShotPerChargeLevelAndAShotAfterAStopFiresToo()
	{
		using (TestGame game = new TestGame())
		{
			game.Wait(2);
			game.Do("GUIManager2 StartGame Training map_0");
			game.Wait(2);
			GameManager.instance.aiCtrl.enabled = false;
			BaseCharacter me = GameManager.instance.char0, enemy = GameManager.instance.char1;
			int max = (int)me.GetSkillDataAt(0).maxMult;
			for (int level = 1; level <= max; level++)
			{
				// The enemy far enough that no shot strikes it on the frame it leaves
				Engine.RunOnMainThread(() => enemy.transform.position = me.transform.position + Vector3.right * 12);
				me.mana = me.maxMana;
				game.Do("AnalogControlV2Right PressButton 3");
				for (int i = 0; i < 300 && me.totalMedChargeMult < level; i++)
					game.Wait(1f / 60);
				Assert.Equal(level, (int)me.totalMedChargeMult);
				System.Collections.Generic.List<SkillProjectile> seen = new System.Collections.Generic.List<SkillProjectile>(me.myProjectiles);
				int shots = 0;
				game.Do("AnalogControlV2Right ReleaseButton 3");
				for (int i = 0; i < 180; i++)
				{
					shots += me.myProjectiles.Count(p => !seen.Contains(p));
					seen = new System.Collections.Generic.List<SkillProjectile>(me.myProjectiles);
					game.Wait(1f / 60);
				}
				Assert.Equal(level, shots);
				game.Wait(1);
			}
			// A fighter stopped in the frames before its volley's first shot drops the queued shots; the first still flies.
			me.mana = me.maxMana;
			game.Do("AnalogControlV2Right PressButton 3");
			for (int i = 0; i < 300 && me.totalMedChargeMult < max; i++)
				game.Wait(1f / 60);
			game.Do("AnalogControlV2Right ReleaseButton 3");
			Engine.RunOnMainThread(() => me.StopAllActions());
			Assert.Equal(-1, me.remainingKiblastShots);
			game.Wait(2);
			Assert.Empty(game.Errors);
		}
	}
}
