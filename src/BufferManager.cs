using UnityEngine;
using UnityEngine.SceneManagement;

// The loading scene's manager: loads the config tables and the save through ConfigManager, then opens the main menu.
public class BufferManager : MonoBehaviour
{
	public static bool loaded;

	void Awake()
	{
		ConfigManager.LoadConfigs();
		ConfigManager.LoadGame();
		loaded = true;
		Debug.Log("Game data loaded");
	}

	void Start()
	{
		// The managers of this scene live across scenes
		DontDestroyOnLoad(AudioManager.instance.gameObject);
		DontDestroyOnLoad(InputManager.instance.gameObject);
		SceneManager.LoadScene(1);
	}
}
