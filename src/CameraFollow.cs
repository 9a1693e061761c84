/*
 * The fight's main camera. It keeps both fighters in view: it centres on the middle between
 * them, kept inside the map's width, stands on the ground lane, and zooms through twnOSize
 * between GameManager.minCamSize and maxCamSize as the fighters move apart. ShakeCamera adds a
 * short random shake and Dim darkens the screen for a while; both run on real time, so they keep
 * their length in slow motion. The static IsOutsideCam* tests tell whether a point lies outside
 * the view shrunk by an offset.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Camera))]
[RequireComponent(typeof(TweenOrthoSize))]
public class CameraFollow : MonoBehaviour
{
	public static CameraFollow instance;

	public TweenOrthoSize twnOSize;
	public Image imgDim;
	public float dimAlpha = 0.6f;
	public float followSpeed = 5f;
	/// <summary>
	/// Room kept beside each fighter, in world units.
	/// </summary>
	public float sidePadding = 3f;
	/// <summary>
	/// How far below the ground lane the view's bottom edge lies.
	/// </summary>
	public float groundMargin = 1.5f;
	/// <summary>
	/// A zoom starts only when the wanted size differs this much from the current target.
	/// </summary>
	public float zoomStep = 0.25f;

	Camera cam;
	Vector3 basePos;
	float shakePower;
	float shakeTimeLeft;
	Coroutine dimRoutine;

	float aspect
	{
		get { return (float)Screen.width / Screen.height; }
	}

	void Awake()
	{
		instance = this;
		cam = GetComponent<Camera>();
		gameObject.tag = "MainCamera";
		twnOSize.enabled = false;
		imgDim.SetAlpha(0f);
	}

	void Start()
	{
		cam.orthographicSize = GameManager.minCamSize;
		twnOSize.from = twnOSize.to = cam.orthographicSize;
		basePos = new Vector3(0f, GetCamY(), -10f);
		transform.position = basePos;
	}

	void OnDestroy()
	{
		if (instance == this)
			instance = null;
	}

	void LateUpdate()
	{
		GameManager gm = GameManager.instance;
		if (gm != null && gm.char0 != null && gm.char1 != null)
		{
			float x0 = gm.char0.transform.position.x;
			float x1 = gm.char1.transform.position.x;
			float size = Mathf.Clamp((Mathf.Abs(x0 - x1) / 2f + sidePadding) / aspect, GameManager.minCamSize, GameManager.maxCamSize);
			if (Mathf.Abs(size - twnOSize.to) >= zoomStep)
			{
				twnOSize.from = cam.orthographicSize;
				twnOSize.to = size;
				twnOSize.PlayFromStart();
			}

			float halfWidth = cam.orthographicSize * aspect;
			float edge = Mathf.Max(0f, GameManager.mapWidth / 2f - halfWidth);
			Vector3 target = new Vector3(Mathf.Clamp((x0 + x1) / 2f, -edge, edge), GetCamY(), basePos.z);
			basePos = Vector3.Lerp(basePos, target, Mathf.Clamp01(Time.unscaledDeltaTime * followSpeed));
		}

		Vector3 shake = Vector3.zero;
		if (shakeTimeLeft > 0f)
		{
			shakeTimeLeft -= Time.unscaledDeltaTime;
			shake = new Vector3(Random.Range(-1f, 1f), Random.Range(-1f, 1f), 0f) * shakePower;
		}
		transform.position = basePos + shake;
	}

	float GetCamY()
	{
		return GameManager.height0 - groundMargin + cam.orthographicSize;
	}

	/// <summary>
	/// A stronger shake replaces a weaker one; the longer of the two times is kept.
	/// </summary>
	public void ShakeCamera(float power, float duration)
	{
		if (shakeTimeLeft <= 0f || power >= shakePower)
			shakePower = power;
		shakeTimeLeft = Mathf.Max(shakeTimeLeft, duration);
	}

	/// <summary>
	/// Fades the dim in over fadeTime and, when duration is positive, out again so the whole dim
	/// lasts duration; isDim false fades it out.
	/// </summary>
	public void Dim(bool isDim, float fadeTime, float duration)
	{
		if (dimRoutine != null)
			StopCoroutine(dimRoutine);
		dimRoutine = StartCoroutine(DimRoutine(isDim, fadeTime, duration));
	}

	IEnumerator DimRoutine(bool isDim, float fadeTime, float duration)
	{
		float start = Time.realtimeSinceStartup;
		yield return FadeDim(isDim ? dimAlpha : 0f, fadeTime);
		if (isDim && duration > 0f)
		{
			while (Time.realtimeSinceStartup < start + duration - fadeTime)
			{
				yield return null;
			}
			yield return FadeDim(0f, fadeTime);
		}
		dimRoutine = null;
	}

	IEnumerator FadeDim(float alpha, float fadeTime)
	{
		float from = imgDim.color.a;
		float t = 0f;
		while (t < fadeTime)
		{
			t += Time.unscaledDeltaTime;
			imgDim.SetAlpha(Mathf.Lerp(from, alpha, t / fadeTime));
			yield return null;
		}
		imgDim.SetAlpha(alpha);
	}

	/// <summary>
	/// True when pos lies outside the camera's view shrunk by offset on each side: with a view 10
	/// wide centred on 0 and offset (2, 2), x 3.5 is outside.
	/// </summary>
	public static bool IsOutsideCam(Vector2 pos, Vector2 offset)
	{
		return IsOutsideCamHorizontal(pos, offset) || IsOutsideCamVertical(pos, offset);
	}

	public static bool IsOutsideCamHorizontal(Vector2 pos, Vector2 offset)
	{
		float halfWidth = instance.cam.orthographicSize * instance.aspect;
		return Mathf.Abs(pos.x - instance.basePos.x) > halfWidth - offset.x;
	}

	public static bool IsOutsideCamVertical(Vector2 pos, Vector2 offset)
	{
		return Mathf.Abs(pos.y - instance.basePos.y) > instance.cam.orthographicSize - offset.y;
	}
}
