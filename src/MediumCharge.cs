/*
 * The effect a fighter shows while charging a medium skill, one per skill and mount. Charging
 * switches it on and plays its main effect; each whole multiplier level shows one more level
 * effect and grows the effect by scalePerMult; the pre-launch effect plays just before the skill
 * fires, and StopCharging puts everything out.
 */
using UnityEngine;

public class MediumCharge : MonoBehaviour
{
	public ParticleSystem effectMain;
	public ParticleSystem effectPreLaunch;
	public GameObject[] levelEffects;
	public bool trackRotation;
	public float scalePerMult = 0.25f;

	[System.NonSerialized] public BaseCharacter owner;
	[System.NonSerialized] public SkillData sd;
	private bool isCharging;
	private float currentMult;
	private Vector3 oriScale;

	void Awake()
	{
		oriScale = transform.localScale;
	}

	public void StartCharging()
	{
		gameObject.SetActive(true);
		isCharging = true;
		if (effectMain != null)
			effectMain.Play(true);
		SetChargeMult(1, sd != null ? sd.maxMult : 1);
	}

	public void StopCharging()
	{
		isCharging = false;
		if (effectMain != null)
			effectMain.Stop(true);
		if (effectPreLaunch != null)
			effectPreLaunch.Stop(true);
		for (var i = 0; i < levelEffects.Length; i++)
			levelEffects[i].SetActive(false);
		transform.localScale = oriScale;
	}

	/// <summary>
	/// Level effects below the multiplier are shown, so a multiplier of 2 shows the first two.
	/// </summary>
	public void SetChargeMult(float mult, float maxMult)
	{
		currentMult = Mathf.Min(mult, Mathf.Max(1f, maxMult));
		if (!isCharging || currentMult <= 0)
			return;
		transform.localScale = oriScale * (1f + (currentMult - 1f) * scalePerMult);
		for (var i = 0; i < levelEffects.Length; i++)
			levelEffects[i].SetActive(i < currentMult);
	}

	public void PlayEffectPreLaunch()
	{
		if (effectPreLaunch != null)
		{
			effectPreLaunch.gameObject.SetActive(true);
			effectPreLaunch.Play(true);
		}
	}
}
