// The player's Build Settings: each scene a name and the component types of its root objects; some scenes also give
// an array field its size (sizes) or leave a referenced object inactive (setup), as the scene file would.
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class Scenes
{
	/// <summary>
	/// Host.Start calls this before every scene load; the check below keeps the list from filling
	/// twice. The order of the Add calls sets the build indexes: Loading 0, Main Menu 1, Main
	/// Ingame 2, TestFirebaseMP 3, TestFB 4. That is why Host.Start with no name plays Loading.
	/// </summary>
	public static void Register()
	{
		if (SceneManager.buildSettings.Count > 0) return;
		SceneManager.buildSettings.Add(new BuildScene("Loading", typeof(ConfigManager), typeof(AudioManager), typeof(InputManager),
			typeof(SceneLoadingBar), typeof(CornerNotification), typeof(AccExpNotification), typeof(BufferManager))
		{
			sizes = () =>
			{
				// Each Size call replaces the named field with a new array of that length, whose
				// entries are all the element type's default; for example, acPrio becomes five
				// empty slots.
				Size<AudioManager>("acPrio", 5);
				Size<AudioManager>("acUpgrade", 2);
			},
			// A release build: the test build's mark stays inactive.
			setup = () => Find<SceneLoadingBar>().testBuild.SetActive(false)
		});
		// The root list is the shown types followed by the hidden ones, so every hidden form and
		// pop-up is also a root object of this scene before setup switches it off.
		SceneManager.buildSettings.Add(new BuildScene("Main Menu", MainMenuShown.Concat(MainMenuHidden).ToArray())
		{
			sizes = () =>
			{
				Size<FormHero>("pointInfoCore", 6);
				Size<FormHero>("infoSkill", 5);
				Size<FormUpdate>("indexUpdate", 6);
				Size<FormUpdate>("classItemExp", 7);
				Size<FormUpdate>("classItemExpTitle", 7);
				Size<FormUpdate>("listStarCurrent", 5);
				Size<FormUpdate>("listStarNext", 5);
				Size<FormUpdate>("skillList", 5);
				Size<FormFight>("locks", 3);
				Size<PopUpScan>("rarityColors", 3);
				Size<PopUpQuestionLand>("txtTeamSlots", 3);
				Size<PopUpDailyRewards>("listDailyRewards", 28);
				Size<PopUpSetting>("checkbox", 3);
				Size<PopUpSetting>("text", 3);
				Size<FormCube>("listTopPrizes", 3);
				Size<FormCube>("typeSummaryOpenAll", 5);
				Size<FormCube>("titleSummaryOpenAll", 5);
				Size<FormCubeSpin>("cubeComponentSpin", 8);
				Size<FormArena>("tableListUsers", 3);
				Size<FormArena>("tabObject", 2);
				Size<FormArena>("myTeam", 3);
				Size<FormArena>("listItemBuff", 3);
				Size<FormArena>("countdownItemDebuff", 3);
				Size<FormArena>("timeListItemBuff", 3);
				Size<FormArena>("textPage", 7);
				Size<FormVSArena>("tabObject", 2);
				Size<FormVSArena>("listMyHero", 3);
				Size<FormVSArena>("listemenyHero", 3);
				Size<PopUpLoginFB>("tabObject", 2);
				Size<PopUpUserInfo>("tabObject", 3);
				Size<PopUpLeaderBoard>("tableLeaderBoard", 6);
				// These three arrays take their length from the arena config's rank list at the
				// moment the sizes run, so they match however many ranks that list holds.
				Size<PopUpArenaRank>("listIconRank", RankCount());
				Size<PopUpArenaRank>("listIconRankActive", RankCount());
				Size<PopUpCongratulationArenaEnd>("spriteRankDownUp", 3);
				Size<PopUpCongratulationArenaEnd>("spriteNameTitle", RankCount());
			},
			// The forms and pop-ups wait inactive until they are opened.
			setup = () =>
			{
				// First matches the exact type, not a subclass, and searches inactive objects too.
				// A hidden type with no object in the scene makes First throw
				// InvalidOperationException.
				foreach (Type t in MainMenuHidden) ((Component)Engine.AllOfType<Component>(true).First(c => c.GetType() == t)).gameObject.SetActive(false);
			}
		});
		SceneManager.buildSettings.Add(new BuildScene("Main Ingame", typeof(GameManager), typeof(CharController), typeof(AnalogControl),
			typeof(AnalogControlV2Right), typeof(CameraFollow), typeof(PopUpReviveAP), typeof(UIPowerMult), typeof(TutorialManager),
			typeof(TestManager))
		{
			// The scene's fighters come from the match; the placeholder the controller points at stays inactive.
			setup = () => Find<CharController>().targetBC.gameObject.SetActive(false)
		});
		SceneManager.buildSettings.Add(new BuildScene("TestFirebaseMP", typeof(TestFirebaseMP), typeof(ConfigManager), typeof(AudioManager))
		{
			sizes = () =>
			{
				Size<TestFirebaseMP>("pf_names", 2);
				Size<TestFirebaseMP>("pf_mmrs", 2);
				Size<TestFirebaseMP>("pf_heroes", 2);
			}
		});
		// This scene has neither sizes nor setup, so its single root object keeps whatever its
		// fields start with.
		SceneManager.buildSettings.Add(new BuildScene("TestFB", typeof(TestFB)));
	}

	static readonly Type[] MainMenuShown = { typeof(GUIManager2), typeof(TopBar), typeof(FromMainMenu), typeof(TutorialManagerGUI) };
	/// <summary>
	/// Every type here must also have an object in the scene, because the Main Menu setup looks
	/// each one up with First.
	/// </summary>
	static readonly Type[] MainMenuHidden =
	{
		typeof(FormHero), typeof(FormUpdate), typeof(FormCube), typeof(FormCubeSpin), typeof(FormFight), typeof(FormChapter),
		typeof(FormPlanet), typeof(FormLanding), typeof(FormFightArena), typeof(FormArena), typeof(FormVSArena), typeof(FormVersus2),
		typeof(PopUpWarning), typeof(PopUpYesNo), typeof(PopUpInventory), typeof(PopUpUpgradeIndex), typeof(PopUpRankUp),
		typeof(PopUpBuy), typeof(PopUpCongratulation), typeof(PopUpRateUs), typeof(PopUpDailyRewards), typeof(PopUpStarterPack),
		typeof(PopUpSetting), typeof(PopUpCredits), typeof(PopUpUpdateLog), typeof(PopUpTraining), typeof(PopUpLoading),
		typeof(PopUpStore), typeof(PopUpScan), typeof(PopUpQuestionLand), typeof(PopUpLeavePlanet), typeof(PopUpArenaRank),
		typeof(PopUpFindMatch), typeof(PopUpCongratulationArenaEnd), typeof(PopUpCongratulationRankUp), typeof(PopUpLeaderBoard),
		typeof(PopUpLoginFB), typeof(PopUpGiftCode), typeof(PopUpAvatarChange), typeof(PopUpUserInfo)
	};

	/// <summary>
	/// Returns the first match from AllOfType with true, which Host.Named also uses to reach
	/// inactive objects, so a component on an inactive object is still found.
	/// </summary>
	static T Find<T>() where T : Component
	{
		foreach (T c in Engine.AllOfType<T>(true)) return c;
		throw new InvalidOperationException("No " + typeof(T).Name + " in the scene");
	}

	static int RankCount() { return ConfigManager.CONFIG_Arena["rank"].Count; }

	// Gives the array field of the scene's T its size.
	static void Size<T>(string field, int size) where T : Component
	{
		// The lookup takes public and non-public instance fields. The field must be an array type,
		// because its element type is used next.
		FieldInfo f = typeof(T).GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
		f.SetValue(Find<T>(), Array.CreateInstance(f.FieldType.GetElementType(), size));
	}
}
