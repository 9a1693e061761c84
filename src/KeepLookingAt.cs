/*
 * Each frame, sets this object's Z rotation from EvneLin.Utils.Get2DRotationToward between target
 * and own positions plus offset. It also sets a particle system's start lifetime from the distance
 * measured in the target's parent space.
 */
using UnityEngine;

public class KeepLookingAt : MonoBehaviour
{
	public ParticleSystem ps;

	public Transform target;

	public float offset;

	private float distance;

	public float distanceOnLifeTime = 100f;

	private void Update()
	{
		if (target != null)
		{
			float previousDistance = distance;
			distance = (target.parent.InverseTransformPoint(base.transform.position) - target.localPosition).magnitude;
			base.transform.rotation = Quaternion.Euler(0f, 0f, EvneLin.Utils.Get2DRotationToward(target.position, base.transform.position) + offset);
			// Restarts particles only on distance jumps above 2 units; distance 300 with
			// distanceOnLifeTime 100 gives a 3-second lifetime.
			if (ps != null && Mathf.Abs(distance - previousDistance) > 2f)
			{
				ParticleSystem.MainModule main = ps.main;
				main.startLifetime = distance / distanceOnLifeTime;
				ps.Stop(true);
				ps.Clear(true);
				ps.Play(true);
			}
		}
	}
}
