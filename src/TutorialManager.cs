/*
 * Leads the in-fight tutorial (tutId) in a tutorial match the player has not finished yet. It
 * waits for the TutorialAction steps in their order and logs the hint for the next one; once all
 * are done, FinishTutorial with its id ends it and saves it as done.
 */
using System;
using UnityEngine;

public class TutorialManager : MonoBehaviour
{
	public static TutorialManager instance;

	public bool isOn;
	public string tutId = "Technique";

	static readonly TutorialAction[] steps = (TutorialAction[])Enum.GetValues(typeof(TutorialAction));
	int currentStep;

	void Awake()
	{
		instance = this;
	}

	void Start()
	{
		currentStep = 0;
		isOn = GameManager.isTutorial && !ConfigManager.DATA_GAMESAVE["doneTutorial"].ToBool();
		if (isOn)
			ShowStep();
	}

	void OnDestroy()
	{
		if (instance == this)
			instance = null;
	}

	/// <summary>
	/// Only the step waited for counts; any other action leaves the tutorial where it is.
	/// </summary>
	public static void OnFinishAction(TutorialAction action)
	{
		if (instance == null || !instance.isOn)
			return;
		if (instance.currentStep >= steps.Length || steps[instance.currentStep] != action)
			return;
		instance.currentStep++;
		Debug.Log("TUTORIAL " + action + " done");
		instance.ShowStep();
	}

	/// <summary>
	/// Ends the running tutorial of that id once every step is done.
	/// </summary>
	public static void FinishTutorial(string tutId)
	{
		if (instance == null || !instance.isOn || instance.tutId != tutId || instance.currentStep < steps.Length)
			return;
		instance.isOn = false;
		ConfigManager.DATA_GAMESAVE["doneTutorial"] = true;
		ConfigManager.SaveGame();
		Debug.Log("TUTORIAL " + tutId + " finished");
	}

	void ShowStep()
	{
		if (currentStep < steps.Length)
			Debug.Log("TUTORIAL next: " + steps[currentStep]);
	}
}
