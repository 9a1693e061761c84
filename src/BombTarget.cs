/*
 * The ground marker of a bomb skill. While it tracks, its owner moves it under the aim; SetMult
 * shows it sized to the charge, PlayAnimDropDelay locks it in place and counts the drop down, and
 * Hide puts it away and lets it track again.
 */
using UnityEngine;

public class BombTarget : MonoBehaviour
{
	public Animator anim;
	public Transform scaleContainer;
	public float scalePerMult = 0.25f;

	[System.NonSerialized] public bool isTracking = true;
	private float currentDropDelay = -1f;

	private Vector3 oriScale = Vector3.one;

	void Awake()
	{
		if (scaleContainer != null)
			oriScale = scaleContainer.localScale;
	}

	void Update()
	{
		if (currentDropDelay > 0)
		{
			currentDropDelay -= Time.deltaTime;
			if (currentDropDelay <= 0)
				currentDropDelay = -1f;
		}
	}

	public void SetMult(float mult)
	{
		if (!gameObject.activeSelf)
			gameObject.SetActive(true);
		if (scaleContainer != null)
			scaleContainer.localScale = oriScale * (1f + (Mathf.Max(1f, mult) - 1f) * scalePerMult);
	}

	/// <summary>
	/// The drop animation is sped up to last exactly delay seconds.
	/// </summary>
	public void PlayAnimDropDelay(float delay)
	{
		isTracking = false;
		currentDropDelay = delay;
		if (!gameObject.activeSelf)
			gameObject.SetActive(true);
		if (anim != null)
		{
			anim.speed = delay > 0 ? 1f / delay : 1f;
			anim.Play("DropDelay");
		}
	}

	public void Hide()
	{
		isTracking = true;
		currentDropDelay = -1f;
		gameObject.SetActive(false);
	}
}
