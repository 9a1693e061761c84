/*
 * Survey prompt that replays all its star tweens on opening and lowers the saved surveysLeft count
 * each time it is shown. Accepting sets that count to zero, saves the game and opens a store page.
 */
using UnityEngine;

public class PopUpSurvey : PopUpBase {
	public GameObject starContainer;

	public UITweener[] starTweens;

	protected override void Awake () {
		base.Awake ();

		starTweens = starContainer.GetComponentsInChildren<UITweener>(true);
	}

	public override void Open () {
		base.Open ();

		for (int i = 0; i < starTweens.Length; i++) {
			starTweens[i].PlayFromStart(false);
		}

		ConfigManager.DATA_GAMESAVE["surveysLeft"] = ConfigManager.DATA_GAMESAVE["surveysLeft"].ToInt() - 1;
		GUIManager.instance.shownSurvey = true;
	}
	
	public override void OnClickYes () {
		base.OnClickYes ();

		ConfigManager.DATA_GAMESAVE["surveysLeft"] = 0;
		ConfigManager.SaveGame();

		Application.OpenURL("market://details?id=com.example.game");
	}
}
