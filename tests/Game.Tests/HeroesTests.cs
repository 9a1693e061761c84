/*
 * Covers the hero screens, FormHero and its power-up form FormUpdate, through command strings:
 * sorting cards, spending exp fragments and gold, emblems, stat upgrades, skill unlocks, awakening
 * and the inventory popup. OpenHeroes and OpenPowerUp give each test its starting screen. Changes
 * are checked both on the forms' texts and in ConfigManager.DATA_GAMESAVE. Two tests dispose their
 * game and start a new one on the same dataDir, so what they assert there is what the save kept
 * across that restart.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

public class HeroesTests
{
	/// <summary>
	/// Rarity names ranked by position; the sort checks turn a card's "rare" value into its index
	/// here, which is −1 for a name not in the list.
	/// </summary>
	static readonly string[] Rarities = { "Common", "Uncommon", "Rare", "Legendary" };

	static TestGame OpenHeroes()
	{
		TestGame game = new TestGame();
		game.Wait(2);
		game.Do("FromMainMenu ChangeForm FormHero 0");
		game.Wait(0.5f);
		return game;
	}

	/// <summary>
	/// The power-up form opens from FormHero, so this builds on OpenHeroes.
	/// </summary>
	static TestGame OpenPowerUp()
	{
		TestGame game = OpenHeroes();
		game.Do("FormHero OpenFormPowerUp");
		game.Wait(0.5f);
		return game;
	}

	/// <summary>
	/// Parses the number after the "Hero Power: " prefix; int.Parse throws if anything else is left
	/// in the text.
	/// </summary>
	static int Power(FormUpdate form) { return int.Parse(form.textPower.text.Replace("Hero Power: ", "")); }

	// The locked heroes' cards, in the order shown, with the key the list was sorted by.
	static int[] LockedKeys(FormHero form, Func<CardHero, int> key)
	{
		return form.cardHero.Skip(form.listHeroUnlock.Count).Select(key).ToArray();
	}

	[Fact]
	public void HeroesScreenListsCardsSortsThemAndShowsTheSelectedHero()
	{
		using (TestGame game = OpenHeroes())
		{
			FormHero form = game.Find<FormHero>();
			Assert.Equal(13, form.cardHero.Length);
			Assert.Equal("Goku", form.cardHero[0].idHero);
			Assert.True(form.cardHero[0].openObject.activeSelf);
			Assert.True(form.cardHero[1].lockObject.activeSelf);
			Func<CardHero, int> rarity = c => Array.IndexOf(Rarities, ConfigManager.CONFIG_CHARACTERS[c.idHero]["rare"].ToString());
			Func<CardHero, int> power = c => int.Parse(c.powerUp.text);
			int[] rareUp = LockedKeys(form, rarity);
			// The default order is ascending rarity; SortListHero 0 turns it descending, and the
			// NotEqual shows the flip actually changed the order.
			Assert.Equal(rareUp.OrderBy(k => k), rareUp);
			game.Do("FormHero SortListHero 0");
			int[] rareDown = LockedKeys(form, rarity);
			Assert.Equal(rareDown.OrderByDescending(k => k), rareDown);
			Assert.NotEqual(rareUp, rareDown);
			game.Do("FormHero SortListHero 1");
			// Sorting by power twice reverses the order; requiring more than one distinct power
			// makes the reversal visible.
			int[] power1 = LockedKeys(form, power);
			game.Do("FormHero SortListHero 1");
			int[] power2 = LockedKeys(form, power);
			Assert.Equal(power1.Reverse(), power2);
			Assert.True(power1.Distinct().Count() > 1);

			// The card is named by its 1-based position, so one is added to the FindIndex result.
			game.Do("FormHero ShowHeroActive CardHero#" + (Array.FindIndex(form.cardHero, c => c.idHero == "Thor") + 1));
			Assert.Equal("Thor", form.idHeroActive);
			Assert.Equal("Thor", form.nameHero.text);
			Assert.Equal(ConfigManager.CONFIG_CHARACTERS["Thor"]["skill_2"]["nameSkill"].ToString(), form.infoSkill[1].nameCube.text);
			// The first stat bar's width is the Attack value times 45.
			Assert.Equal(ConfigManager.CONFIG_CHARACTERS["Thor"]["Attack"].ToFloat() * 45f, form.pointInfoCore[0].rectTransform.sizeDelta.x);
			Assert.False(form.imageEmblem.enabled);
			Assert.Empty(game.Errors);
		}
	}

	[Fact]
	public void ExpFragmentsRaiseTheHeroExpAndTooFewGoldSpendsNothing()
	{
		using (TestGame game = OpenPowerUp())
		{
			FormUpdate form = game.Find<FormUpdate>();
			game.Do("FormUpdate TurnOnRank");
			// Slot 0 holds fragExp_1: plus, plus, minus gives 2 at 20 gold, and typing 4 then
			// InputFieldEdit gives 40, which is 10 gold per fragment.
			game.Do("FormUpdate SelectItemExp 0");
			Assert.Equal("fragExp_1", form.itemSelect.idItem);
			game.Do("FormUpdate ButtonAddAmountItem");
			game.Do("FormUpdate ButtonAddAmountItem");
			game.Do("FormUpdate ButtonSubAmountItem");
			Assert.Equal(2, form.amountItem);
			Assert.Equal("20", form.textCostUpgrade.text);
			game.Do("inputFieldAmountItem set_text 4");
			game.Do("FormUpdate InputFieldEdit");
			Assert.Equal("40", form.textCostUpgrade.text);
			// Four fragments give 80 exp and one is left, so five were owned; gold goes from 1000
			// to 960.
			game.Do("FormUpdate UpgradeExp");
			JsonGoku(out float exp, out int frags);
			Assert.Equal(80f, exp);
			Assert.Equal(1, frags);
			Assert.Equal(960, ConfigManager.DATA_GAMESAVE["gold"].ToInt());
			Assert.Equal("Exp: 80 / 100", form.expHeroText.text);

			// With 5 gold the same upgrade is refused with a warning, and exp, fragments and gold
			// stay as they were.
			ConfigManager.DATA_GAMESAVE["gold"] = 5;
			game.Do("FormUpdate SelectItemExp 0");
			game.Do("FormUpdate UpgradeExp");
			JsonGoku(out exp, out frags);
			Assert.Equal(80f, exp);
			Assert.Equal(1, frags);
			Assert.Equal(5, ConfigManager.DATA_GAMESAVE["gold"].ToInt());
			Assert.Equal("Not enough gold", game.Find<PopUpWarning>().textTitle.text);

			// Back at 1000 gold the upgrade goes through, and the rank-up popup then sets level 1
			// and raises power.
			ConfigManager.DATA_GAMESAVE["gold"] = 1000;
			int powerBefore = Power(form);
			game.Do("FormUpdate UpgradeExp");
			game.Do("FormUpdate OpenPopUpRankUp");
			game.Do("PopUpRankUp ClosePopUp");
			Assert.Equal(1, ConfigManager.GetHeroLevel("Goku"));
			Assert.True(Power(form) > powerBefore);
			Assert.Empty(game.Errors);
		}
	}

	[Fact]
	public void AClassShardIsCappedByTheExpItGivesThatClass()
	{
		using (TestGame game = OpenHeroes())
		{
			// The shards are written into the save before the power-up form opens, so its item
			// list includes them.
			ConfigManager.DATA_GAMESAVE["inventory"]["misc"]["fragExp_fire"] = 3;
			game.Do("FormHero OpenFormPowerUp");
			game.Wait(0.5f);
			FormUpdate form = game.Find<FormUpdate>();
			game.Do("FormUpdate TurnOnRank");
			game.Do("FormUpdate SelectItemExp 2");
			Assert.Equal("fragExp_fire", form.itemSelect.idItem);
			// One fire shard gives the fire hero the 100 exp the next level needs
			game.Do("FormUpdate ButtonAddAmountItem");
			// A single press already reaches the cap, so the amount is 1 and the cost shows 20.
			Assert.Equal(1, form.amountItem);
			Assert.Equal("20", form.textCostUpgrade.text);
			Assert.Empty(game.Errors);
		}
	}

	/// <summary>
	/// Reads the hero's exp and the fragExp_1 count from the save in one call, for the
	/// before-and-after checks.
	/// </summary>
	static void JsonGoku(out float exp, out int frags)
	{
		exp = ConfigManager.DATA_GAMESAVE["bosses"]["Goku"]["exp"].ToFloat();
		frags = ConfigManager.DATA_GAMESAVE["inventory"]["misc"]["fragExp_1"].ToInt();
	}

	[Fact]
	public void EmblemEquipsAndUnequipsAndTheTabWarnsWithoutOne()
	{
		using (TestGame game = OpenPowerUp())
		{
			FormUpdate form = game.Find<FormUpdate>();
			// With no emblem in the save, the emblem tab refuses with a warning and stays closed.
			game.Do("FormUpdate TurnOnEmblem");
			Assert.Equal("NO EMBLEM", game.Find<PopUpWarning>().textTitle.text);
			Assert.False(form.emblemActive.activeSelf);

			// Puts emblem "0" into the save, then leaves and reopens the power-up form so the form
			// reads it.
			ConfigManager.DATA_GAMESAVE["equipped"]["emblems"]["0"] = 1;
			game.Do("FormUpdate HomeForm");
			game.Wait(0.5f);
			// A screen laid out off the canvas's origin: the emblem list keeps its own height in it
			form.transform.localPosition = new Vector3(0f, 200f, 0f);
			// The list's y is read after the form has been moved, and reopening the form must not
			// change it.
			float emblemsY = form.factoryEmblem.transform.localPosition.y;
			game.Do("FromMainMenu ChangeForm FormHero 0");
			game.Wait(0.5f);
			game.Do("FormHero OpenFormPowerUp");
			game.Wait(0.5f);
			Assert.Equal(emblemsY, form.factoryEmblem.transform.localPosition.y);
			game.Do("FormUpdate TurnOnEmblem");
			Assert.True(form.emblemActive.activeSelf);
			int power = Power(form);
			// Equipping stores the emblem's key "0" on the hero, adds 100 health and raises power;
			// unequipping stores an empty string and brings power back to its earlier value.
			form.emblemList[0].buttonEquipItem.onClick.Invoke();
			Assert.Equal("0", ConfigManager.DATA_GAMESAVE["bosses"]["Goku"]["emblem"].ToString());
			Assert.Equal("EQUIPPED", form.emblemList[0].textEquipItem.text);
			Assert.True(Power(form) > power);
			Assert.Contains("(+100)", form.healthHero.text);
			Assert.True(form.nameEmblemUsing.gameObject.activeInHierarchy);
			game.Do("FormUpdate UnequipEmblem");
			Assert.Equal("", ConfigManager.DATA_GAMESAVE["bosses"]["Goku"]["emblem"].ToString());
			Assert.False(form.nameEmblemUsing.gameObject.activeInHierarchy);
			Assert.Equal(power, Power(form));
			Assert.Empty(game.Errors);
		}
	}

	[Fact]
	public void RankTabShowsSkillNeedsAndStatUpgradeSpendsGold()
	{
		using (TestGame game = OpenPowerUp())
		{
			FormUpdate form = game.Find<FormUpdate>();
			// Skill slot 1 starts locked, and its first unlock row asks for Spell at rank D, level
			// 5.
			Assert.Equal("Spell", form.skillList[1].unlockSkill[0].nameUnlockSkill.text);
			Assert.Equal("D", form.skillList[1].unlockSkill[0].rankUnlockSkill.text);
			Assert.Equal("5", form.skillList[1].unlockSkill[0].levelUnlockSkill.text);
			Assert.True(form.skillList[1].lockObj.activeSelf);
			game.Do("FormUpdate TurnOnRank");
			Assert.True(form.rankActive.activeSelf);
			Assert.EndsWith("/100", form.textExp.text);

			// Rank-up needs the next level's exp.
			game.Do("FormUpdate OpenPopUpRankUp");
			// Without enough exp the popup stays closed; with exp set to 100 it opens and the hero
			// is at level 1.
			Assert.False(form.popUpRankUp.gameObject.activeSelf);
			ConfigManager.DATA_GAMESAVE["bosses"]["Goku"]["exp"] = 100;
			game.Do("FormUpdate OpenPopUpRankUp");
			Assert.True(form.popUpRankUp.gameObject.activeSelf);
			Assert.Equal(1, ConfigManager.GetHeroLevel("Goku"));

			int power = Power(form);
			// A health upgrade adds 40: the shown health goes to 1040, and gold drops by the cost
			// the popup displayed.
			game.Do("FormUpdate OpenPopUpUpgradeIndex Health");
			Assert.Equal("+40", form.popUpUpgradeIndex.textAdd.text);
			int cost = int.Parse(form.popUpUpgradeIndex.textCost.text);
			game.Do("PopUpUpgradeIndex Upgrade");
			Assert.Equal(1000 - cost, ConfigManager.DATA_GAMESAVE["gold"].ToInt());
			Assert.Equal(1, ConfigManager.DATA_GAMESAVE["bosses"]["Goku"]["upgrades"]["Health"].ToInt());
			Assert.Equal("1040", form.healthHero.text);
			Assert.True(Power(form) > power);
			Assert.Empty(game.Errors);
		}
	}

	[Fact]
	public void AnUpgradeThatUnlocksTheSonicBlastKeepsItAfterARestart()
	{
		// dataDir is kept from the first game so the second one starts from the same save.
		string dataDir;
		using (TestGame game = new TestGame())
		{
			dataDir = game.dataDir;
			game.Wait(2);
			// Spell at 19 is one upgrade from the unlock, and the gold is enough to pay for that
			// upgrade.
			ConfigManager.DATA_GAMESAVE["bosses"]["Goku"]["upgrades"]["Spell"] = 19;
			ConfigManager.DATA_GAMESAVE["bosses"]["Goku"]["upgrades"]["Mana"] = 20;
			ConfigManager.DATA_GAMESAVE["gold"] = 100000;
			game.Do("FromMainMenu ChangeForm FormHero 0");
			game.Wait(0.5f);
			game.Do("FormHero OpenFormPowerUp");
			game.Wait(0.5f);
			FormUpdate form = game.Find<FormUpdate>();
			Assert.True(form.skillList[4].unlockSkill[0].nameUnlockSkill.gameObject.activeInHierarchy);
			game.Do("FormUpdate OpenPopUpUpgradeIndex Spell");
			game.Do("PopUpUpgradeIndex Upgrade");
			Assert.Equal("SONIC BLAST UNLOCKED", game.Find<PopUpWarning>().textTitle.text);
			// The skill's lock row goes with its lock
			Assert.False(form.skillList[4].unlockSkill[0].nameUnlockSkill.gameObject.activeInHierarchy);
		}
		// A new TestGame on the same dataDir reads the unlock flag back from the save.
		using (TestGame game = new TestGame(null, dataDir))
		{
			game.Wait(2);
			Assert.True(ConfigManager.DATA_GAMESAVE["bosses"]["Goku"]["isSonicBlastUnlocked"].ToBool());
		}
	}

	[Fact]
	public void AwakeningNeedsSoulFragmentsAndReplacesTheBaseHero()
	{
		string dataDir;
		using (TestGame game = OpenHeroes())
		{
			dataDir = game.dataDir;
			// The awakening view shows its unlock text, and the normal view hides both that text
			// and the fragment count.
			game.Do("FormHero OpenHeroAwake");
			FormHero hero = game.Find<FormHero>();
			Assert.True(hero.textUnlockAwake.gameObject.activeInHierarchy);
			game.Do("FormHero OpenHeroNormal");
			Assert.False(hero.textUnlockAwake.gameObject.activeInHierarchy || hero.textAmountFragAwake.gameObject.activeInHierarchy);
			game.Do("FormHero OpenHeroAwake");
			// Without soul fragments the awakening is refused with a warning.
			game.Do("FormHero AwakeHero");
			Assert.False(ConfigManager.DATA_GAMESAVE["bosses"]["GokuMaster"]["unlocked"].ToBool());
			Assert.Equal("NOT ENOUGH SOUL FRAGMENTS", game.Find<PopUpWarning>().textTitle.text);

			// With 25 fragments the awakening costs 20 and leaves 5, and the awakened hero
			// replaces the base hero in teamHeroes and in the solo arena slot.
			ConfigManager.DATA_GAMESAVE["inventory"]["misc"]["heroFrag_GokuMaster"] = 25;
			game.Do("FormHero AwakeHero");
			Assert.True(ConfigManager.DATA_GAMESAVE["bosses"]["GokuMaster"]["unlocked"].ToBool());
			Assert.Equal(5, ConfigManager.DATA_GAMESAVE["inventory"]["misc"]["heroFrag_GokuMaster"].ToInt());
			Assert.Equal("GokuMaster", ConfigManager.DATA_GAMESAVE["teamHeroes"][0].ToString());
			Assert.Equal("GokuMaster", ConfigManager.DATA_GAMESAVE["arena"]["heroSolo"].ToString());
			game.Do("FormHero HomeForm");
			game.Wait(0.5f);
			// After the screen reopens, the list holds the awakened hero and no card for the base
			// one.
			game.Do("FromMainMenu ChangeForm FormHero 0");
			game.Wait(0.5f);
			FormHero form = game.Find<FormHero>();
			Assert.Contains(form.listHeroUnlock, h => h == "GokuMaster");
			Assert.DoesNotContain(form.cardHero, c => c.idHero == "Goku");
			Assert.Empty(game.Errors);
		}
		// A new start keeps the awakened hero
		using (TestGame game = new TestGame(null, dataDir))
		{
			game.Wait(2);
			Assert.True(ConfigManager.DATA_GAMESAVE["bosses"]["GokuMaster"]["unlocked"].ToBool());
			Assert.Equal(5, ConfigManager.DATA_GAMESAVE["inventory"]["misc"]["heroFrag_GokuMaster"].ToInt());
			Assert.Equal("GokuMaster", ConfigManager.DATA_GAMESAVE["teamHeroes"][0].ToString());
		}
	}

	[Fact]
	public void InventoryListsTheSavedItemsWithTheirDescription()
	{
		using (TestGame game = new TestGame())
		{
			game.Wait(2);
			// Only fragExp_2 is set here; fragExp_1 is listed too, coming from the save the game
			// started with.
			ConfigManager.DATA_GAMESAVE["inventory"]["misc"]["fragExp_2"] = 3;
			game.Do("PopUpInventory Open");
			PopUpInventory popUp = game.Find<PopUpInventory>();
			Assert.Equal(new[] { "misc" }, popUp.listMenu.items.Where(i => i.gameObject.activeSelf).Select(i => ((ListItemIcon)i).idItem));
			ListItem_Inventory[] items = popUp.listContent.items.Cast<ListItem_Inventory>().ToArray();
			Assert.Equal(new[] { "fragExp_1", "fragExp_2" }, items.Select(i => i.idItem));
			Assert.Equal("x3", items[1].txtQuantity.text);
			Func<ListItem_Inventory, bool> descShown = i => i.txtDesc.transform.parent.gameObject.activeInHierarchy;
			// Only the selected item's description panel is shown: the first one by default, the
			// second after OnSelectItem 1.
			Assert.Equal(new[] { true, false }, items.Select(descShown));
			game.Do("PopUpInventory OnSelectItem 1");
			Assert.Equal(new[] { false, true }, items.Select(descShown));
			Assert.Equal(ConfigManager.CONFIG_Equips["fragExp"]["fragExp_2"]["desc"].ToString(), items[1].txtDesc.text);

			// Every item used: the list is emptied, not left with the last items
			game.Do("PopUpInventory Close");
			// The counts are set to 0 while the popup is closed, so the items drop out only when
			// it opens again.
			ConfigManager.DATA_GAMESAVE["inventory"]["misc"]["fragExp_1"] = 0;
			ConfigManager.DATA_GAMESAVE["inventory"]["misc"]["fragExp_2"] = 0;
			game.Do("PopUpInventory Open");
			Assert.DoesNotContain(popUp.listMenu.items, i => i.gameObject.activeSelf);
			Assert.Empty(popUp.listContent.items);
			Assert.Empty(game.Errors);
		}
	}
}
