/*
 * Draws a beam with a line renderer: from startObj (or this object) to endObj, or to endPos when
 * no end object is set. Its width follows widthMult against maxMult and the impact effect sits at
 * the beam's end. Update redraws it every frame while an end object is followed.
 */
using UnityEngine;

public class LineBeamAnimator : MonoBehaviour
{
	public LineRenderer line;
	public ParticleSystem impact;
	public float baseWidth = 0.5f;

	[System.NonSerialized] public Transform startObj;
	[System.NonSerialized] public Transform endObj;
	[System.NonSerialized] public Vector3 endPos;
	[System.NonSerialized] public float widthMult = 1f;
	[System.NonSerialized] public float maxMult = 1f;

	void Update()
	{
		if (startObj != null || endObj != null)
			UpdateBeam();
	}

	public void UpdateBeam()
	{
		if (startObj != null)
			transform.position = startObj.position;
		if (endObj != null)
			endPos = endObj.position;
		if (line != null)
		{
			line.SetPosition(0, transform.position);
			line.SetPosition(1, endPos);
			// A full-power beam is baseWidth wide; weaker ones are narrower in proportion.
			line.widthMultiplier = baseWidth * widthMult / Mathf.Max(1f, maxMult);
		}
		if (impact != null)
			impact.transform.position = endPos;
	}
}
