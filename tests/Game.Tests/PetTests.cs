using System.Linq;
using UnityEngine;
using Xunit;

public class PetTests
{
	// A training fight with Ironman, the hero whose prefab carries a pet, first in the team; the enemy stands still.
	static TestGame StartAsIronman()
	{
		TestGame game = new TestGame();
		game.Wait(2);
		ConfigManager.DATA_GAMESAVE["teamHeroes"][0] = "Ironman";
		ConfigManager.DATA_GAMESAVE["bosses"]["Ironman"]["unlocked"] = true;
		ConfigManager.DATA_GAMESAVE["bosses"]["Ironman"]["unlockSkill"][1] = true;
		game.Do("GUIManager2 StartGame Training map_0");
		game.Wait(2);
		Assert.True(GameManager.isGameStarted);
		GameManager.instance.aiCtrl.enabled = false;
		return game;
	}

	// Beside its owner as PetAI places it: 0.35 ahead of the way the owner faces, 1.6 above.
	static void AssertBeside(BaseCharacter me, BasePet pet)
	{
		float ahead = me.transform.localScale.x > 0 ? -0.35f : 0.35f;
		Assert.Equal(me.transform.position.x + ahead, pet.transform.position.x, 0.05f);
		Assert.Equal(me.transform.position.y + 1.6f, pet.transform.position.y, 0.05f);
	}

	[Fact]
	public void IronmansPetComesIntoTheFightFollowsHimAndHisShotsLeaveFromIt()
	{
		using (TestGame game = StartAsIronman())
		{
			BaseCharacter me = GameManager.instance.char0, enemy = GameManager.instance.char1;
			BasePet pet = me.myPet;
			Assert.IsType<IronmanPet>(pet);
			Assert.Same(me, pet.petOwner);
			AssertBeside(me, pet);

			float x = me.transform.position.x;
			game.Do("AnalogControl TouchDown 1 0");
			game.Wait(0.5f);
			game.Do("AnalogControl TouchUp");
			game.Wait(1.5f);
			Assert.True(me.transform.position.x > x + 1);
			AssertBeside(me, pet);

			float health = enemy.health;
			game.Do("AnalogControlV2Right PressButton 3");
			game.Wait(1);
			// The shot leaves from the pet, on its side that faces the enemy.
			Assert.Same(pet.hardPoint_throw, me.currentHardPoint);
			Assert.True((me.currentHardPoint.position.x - pet.transform.position.x) * (enemy.transform.position.x - pet.transform.position.x) > 0);
			game.Do("AnalogControlV2Right ReleaseButton 3");
			game.Wait(3);
			Assert.True(enemy.health < health);

			// The pet keeps its lane until its next lane pick (at most 2.5 s), then joins its owner's.
			game.Do("AnalogControl TouchDown 0 1");
			game.Wait(0.5f);
			game.Do("AnalogControl TouchUp");
			Assert.True(me.heightLevel > 0);
			game.Wait(3.5f);
			Assert.Equal(me.heightLevel, pet.heightLevel);
			AssertBeside(me, pet);
			Assert.Empty(game.Errors);
		}
	}

	[Fact]
	public void IronmansPetLightsOneIndicatorPerBeamChargeLevelAndNoneForOtherSkills()
	{
		using (TestGame game = StartAsIronman())
		{
			IronmanPet pet = (IronmanPet)GameManager.instance.char0.myPet;
			// Button 4 aims slot 1, the beam; it gains one level a second from level 1.
			game.Do("AnalogControlV2Right PressButton 4");
			game.Wait(1.2f);
			Assert.Equal(new[] { true, true, false }, pet.weapon2indicators.Select(i => i.activeSelf));
			game.Do("AnalogControlV2Right ReleaseButton 4");
			game.Wait(4);
			game.Do("AnalogControlV2Right PressButton 3");
			game.Wait(0.5f);
			Assert.DoesNotContain(pet.weapon2indicators, i => i.activeSelf);
		}
	}

	[Fact]
	public void APetHitAgainWhileItLiesFliesBackAndLiesItsFullTimeBeforeItRises()
	{
		using (TestGame game = StartAsIronman())
		{
			BasePet pet = GameManager.instance.char0.myPet;
			game.Do("IronmanPet PlayAnimGetHitKnockdown true");
			for (int i = 0; i < 600 && (pet.isKnockdownFlying || pet.currentKnockdownRecoverTime > 0.2f); i++)
				game.Wait(1f / 60);
			Assert.True(pet.isKnockdown && !pet.isKnockdownFlying);
			// Hit again just before it would rise: thrown anew, and down until its own time is up.
			game.Do("IronmanPet PlayAnimGetHitKnockdown true");
			Assert.True(pet.isKnockdownFlying);
			game.Wait(1);
			Assert.True(pet.isKnockdown);
			Assert.False(pet.isFlying);
			for (int i = 0; i < 10 && pet.isKnockdown; i++)
				game.Wait(0.5f);
			Assert.True(pet.isFlying);
			Assert.Empty(game.Errors);
		}
	}
}
