using UnityEngine;
using UnityEngine.SceneManagement;

// The loading scene's manager: once the scene's ConfigManager has loaded the config tables and the save, opens the main menu.
public class BufferManager : MonoBehaviour
{
	public static bool loaded;

	void Awake()
	{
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
