/*
 * Turns its object steadily about an axis picked at random, at a random speed and direction, picked anew each time
 * the object is enabled.
 */
using UnityEngine;

public class RandomSpin2 : MonoBehaviour
{
	private const float MAX_ANGULAR_VELOCITY = 90f;

	private Vector3 axis = Vector3.up;
	private float angularVelocity;

	void OnEnable()
	{
		Vector3 randomAxis = new Vector3(Random.Range(-1f, 1f), Random.Range(-1f, 1f), Random.Range(-1f, 1f));
		if (randomAxis.sqrMagnitude > 0.0001f)
		{
			axis = randomAxis.normalized;
		}
		angularVelocity = Random.Range(-MAX_ANGULAR_VELOCITY, MAX_ANGULAR_VELOCITY);
	}

	void Update()
	{
		transform.Rotate(axis, angularVelocity * Time.deltaTime);
	}
}
