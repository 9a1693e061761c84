using UnityEngine;

/// <summary>
/// Spins its object at maxAVel radians a second about an axis picked at random; InitSpin picks a new axis.
/// </summary>
public class RandomSpin : MonoBehaviour
{
	public float maxAVel = 1f;

	Vector3 axis = Vector3.up;

	void Awake()
	{
		InitSpin();
	}

	public void InitSpin()
	{
		Vector3 random = new Vector3(Random.value - 0.5f, Random.value - 0.5f, Random.value - 0.5f);
		axis = random.sqrMagnitude > 0.0001f ? random.normalized : Vector3.up;
	}

	void Update()
	{
		transform.Rotate(axis, maxAVel * Mathf.Rad2Deg * Time.deltaTime);
	}
}
