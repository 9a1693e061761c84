using UnityEngine;
using EvneLin;

/// <summary>
/// The loading overlay shown while a scene loads. It stands in the first scene and lives on across scenes; it is up
/// from the start, fades in when shown and fades out when hidden, and counts as shown until it has faded out.
/// testBuild is the test build's mark: active only in a test build.
/// </summary>
public class SceneLoadingBar : MonoBehaviour
{
	static SceneLoadingBar _instance;
	public static SceneLoadingBar instance
	{
		get
		{
			if (_instance == null)
			{
				SceneLoadingBar[] found = Utils.FindSceneObjectsOfTypeAll<SceneLoadingBar>();
				_instance = found.Length > 0 ? found[0] : null;
			}
			return _instance;
		}
	}

	// Set once the main menu has started after the game's data was buffered.
	public static bool finishedBuffering;

	static bool shown;
	public static bool isShown
	{
		get { return shown; }
	}

	public GameObject testBuild;
	public CanvasGroup cgBar;

	TweenAlpha twnAlpha;

	void Awake()
	{
		if (_instance != null && _instance != this)
		{
			Destroy(gameObject);
			return;
		}
		_instance = this;
		DontDestroyOnLoad(gameObject);

		twnAlpha = cgBar.gameObject.GetOrAddComponent<TweenAlpha>();
		twnAlpha.from = 0f;
		twnAlpha.to = 1f;
		twnAlpha.duration = 0.3f;
		twnAlpha.SetOnFinished(new EventDelegate.Callback(OnFinishedFade));
		twnAlpha.enabled = false;

		// Up from the start: the game opens on the loading screen
		twnAlpha.tweenFactor = 1f;
		cgBar.alpha = 1f;
		cgBar.blocksRaycasts = true;
		cgBar.gameObject.SetActive(true);
		shown = true;
	}

	void OnDestroy()
	{
		if (_instance == this)
		{
			_instance = null;
		}
	}

	public static void Show(bool show)
	{
		if (instance == null)
		{
			shown = false;
			return;
		}
		instance.Fade(show);
	}

	void Fade(bool show)
	{
		if (show)
		{
			shown = true;
			cgBar.gameObject.SetActive(true);
			cgBar.blocksRaycasts = true;
			twnAlpha.PlayForward();
		}
		else
		{
			cgBar.blocksRaycasts = false;
			twnAlpha.PlayReverse();
		}
	}

	void OnFinishedFade()
	{
		if (cgBar.alpha <= 0f)
		{
			cgBar.gameObject.SetActive(false);
			shown = false;
		}
	}
}
