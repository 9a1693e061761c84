using System;
using LitJson;
using UnityEngine;
using EvneLin;

/// <summary>
/// Leads the menu tutorials, the config TutorialGUI in its order: each tutorial is a list of steps, each step a hint
/// shown in the dialog box and the TutorialActionGUI that ends it. A tutorial may begin once every tutorial before it
/// is done: one with a start "event" when that TutEventConGUI comes (HandleEvent), one without as soon as it may. Its
/// last step done marks it done in the save ("tutorialsGUI"); the last tutorial done sets "doneTutorialGUI". A fight
/// started in the middle of a tutorial keeps its id and the action awaited (GameManager.onGoingTutIdGUI and
/// onGoingTutActionGUI), and the menu takes the tutorial up again at that step.
/// </summary>
public class TutorialManagerGUI : MonoBehaviour
{
	const string SAVE_KEY = "tutorialsGUI";

	static TutorialManagerGUI _instance;
	public static TutorialManagerGUI instance
	{
		get
		{
			if (_instance == null)
			{
				TutorialManagerGUI[] found = Utils.FindSceneObjectsOfTypeAll<TutorialManagerGUI>();
				_instance = found.Length > 0 ? found[0] : null;
			}
			return _instance;
		}
	}

	static JsonData _tutorials;
	static JsonData tutorials
	{
		get
		{
			if (_tutorials == null)
			{
				_tutorials = ConfigManager.LoadConfig("TutorialGUI");
			}
			return _tutorials;
		}
	}

	public DialogBox dialogBox;

	// The action the running tutorial's step waits for, and that tutorial's id (empty while none runs).
	public TutorialActionGUI listeningTutAction = TutorialActionGUI.None;
	public string currentTutId;

	int currentStep;

	void Start()
	{
		if (!BufferManager.loaded || !string.IsNullOrEmpty(currentTutId))
		{
			return;
		}
		dialogBox.Hide();

		string resumeId = GameManager.onGoingTutIdGUI;
		TutorialActionGUI resumeAction = GameManager.onGoingTutActionGUI;
		GameManager.onGoingTutIdGUI = null;
		GameManager.onGoingTutActionGUI = TutorialActionGUI.None;

		string nextId = GetNextTutId();
		if (nextId == null)
		{
			return;
		}
		if (nextId == resumeId)
		{
			Begin(nextId, GetStepIndex(nextId, resumeAction));
		}
		else if (!tutorials[nextId].ContainsKey("event"))
		{
			Begin(nextId, 0);
		}
	}

	void OnDestroy()
	{
		if (_instance == this)
		{
			_instance = null;
		}
	}

	public static bool isTutDone(string tutId)
	{
		if (ConfigManager.isAllTutsDone())
		{
			return true;
		}
		JsonData save = ConfigManager.DATA_GAMESAVE;
		return save.ContainsKey(SAVE_KEY) && save[SAVE_KEY].ContainsKey(tutId) && save[SAVE_KEY][tutId].ToBool();
	}

	/// <summary>
	/// The step the running tutorial waits for is done when its action comes; any other action changes nothing.
	/// </summary>
	public static void OnFinishAction(TutorialActionGUI action)
	{
		TutorialManagerGUI manager = instance;
		if (manager == null || string.IsNullOrEmpty(manager.currentTutId) || action != manager.listeningTutAction)
		{
			return;
		}
		Debug.Log("TUTORIAL " + manager.currentTutId + " " + action + " done");
		manager.currentStep++;
		if (manager.currentStep < tutorials[manager.currentTutId]["steps"].Count)
		{
			manager.ShowStep();
		}
		else
		{
			manager.Finish();
		}
	}

	/// <summary>
	/// Begins the next tutorial when it waits for this event and no tutorial runs.
	/// </summary>
	public void HandleEvent(TutEventConGUI tutEvent)
	{
		if (!string.IsNullOrEmpty(currentTutId))
		{
			return;
		}
		string nextId = GetNextTutId();
		if (nextId != null && tutorials[nextId].ContainsKey("event") && tutorials[nextId]["event"].ToString() == tutEvent.ToString())
		{
			Begin(nextId, 0);
		}
	}

	// The first tutorial not done yet, null when all are.
	string GetNextTutId()
	{
		if (ConfigManager.isAllTutsDone())
		{
			return null;
		}
		for (int i = 0; i < tutorials.Count; i++)
		{
			string tutId = tutorials.GetKeyByIndex(i);
			if (!isTutDone(tutId))
			{
				return tutId;
			}
		}
		return null;
	}

	int GetStepIndex(string tutId, TutorialActionGUI action)
	{
		JsonData steps = tutorials[tutId]["steps"];
		for (int i = 0; i < steps.Count; i++)
		{
			if (steps[i]["action"].ToString() == action.ToString())
			{
				return i;
			}
		}
		return 0;
	}

	void Begin(string tutId, int step)
	{
		currentTutId = tutId;
		currentStep = step;
		Debug.Log("TUTORIAL " + tutId + " begins");
		ShowStep();
	}

	void ShowStep()
	{
		JsonData step = tutorials[currentTutId]["steps"][currentStep];
		listeningTutAction = (TutorialActionGUI)Enum.Parse(typeof(TutorialActionGUI), step["action"].ToString());
		dialogBox.Show(step["hint"].ToString());
		Debug.Log("TUTORIAL " + currentTutId + " next: " + listeningTutAction + " - " + step["hint"]);
	}

	void Finish()
	{
		JsonData save = ConfigManager.DATA_GAMESAVE;
		if (!save.ContainsKey(SAVE_KEY))
		{
			save[SAVE_KEY] = JsonMapper.ToObject("{}");
		}
		save[SAVE_KEY][currentTutId] = true;
		Debug.Log("TUTORIAL " + currentTutId + " finished");

		currentTutId = null;
		listeningTutAction = TutorialActionGUI.None;
		dialogBox.Hide();

		string nextId = GetNextTutId();
		if (nextId == null)
		{
			save["doneTutorialGUI"] = true;
			ConfigManager.UpdateAchievement(Achievement.achievementTutorialFinish);
			Debug.Log("TUTORIAL all done");
		}
		ConfigManager.SaveGame();

		if (nextId != null && !tutorials[nextId].ContainsKey("event"))
		{
			Begin(nextId, 0);
		}
	}
}
