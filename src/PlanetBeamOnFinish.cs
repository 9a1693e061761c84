using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The end of a completed planet's beam (FormPlanet.PlayCompletePlanetAnim): while the beam light travels to the
/// star boss, imgOldSun shows the boss as it was (oldSun) over its new icon and txtPower its old power; once the beam
/// has arrived (beamTime after the beam light shows) the old sun goes, the new icon shows and txtPower reads newPower.
/// </summary>
public class PlanetBeamOnFinish : MonoBehaviour
{
	public Text txtPower;
	public string newPower;
	public Sprite oldSun;
	public Image imgOldSun;
	public float beamTime = 2f;

	private bool isFinishing;

	private void Update()
	{
		if (isFinishing || !imgOldSun.gameObject.activeSelf)
		{
			return;
		}
		imgOldSun.sprite = oldSun;
		if (FormPlanet.instance.beamLight.activeSelf)
		{
			StartCoroutine(WaitBeam());
		}
	}

	private IEnumerator WaitBeam()
	{
		isFinishing = true;
		yield return new WaitForSeconds(beamTime);
		OnFinish();
	}

	// Leaving before the beam arrives still leaves the boss in its new state.
	private void OnDisable()
	{
		if (isFinishing)
		{
			OnFinish();
		}
	}

	private void OnFinish()
	{
		isFinishing = false;
		txtPower.text = newPower;
		FormPlanet.instance.bossPlanet.icon.SetAlpha(1);
		imgOldSun.gameObject.SetActive(false);
	}
}
