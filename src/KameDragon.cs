/*
 * The dragon that flies along a fire beam. StartMoving sends it off along a direction; each frame
 * it turns toward targetPos (the end of the beam, which the beam keeps updating) and flies on at
 * moveSpeed, and it switches itself off lifeTime seconds after starting.
 */
using UnityEngine;

public class KameDragon : MonoBehaviour
{
	public float moveSpeed = 25f;
	public float turnSpeed = 720f;
	public float lifeTime = 1.5f;

	[System.NonSerialized] public Vector3 targetPos;
	private bool isMoving;
	private float currentLifeTime = -1f;

	public void StartMoving(Vector3 direction)
	{
		direction.z = 0;
		if (direction == Vector3.zero)
			direction = Vector3.right;
		targetPos = transform.position + direction.normalized * moveSpeed * lifeTime;
		transform.rotation = Quaternion.LookRotation(direction.normalized);
		isMoving = true;
		currentLifeTime = lifeTime;
	}

	void Update()
	{
		if (!isMoving)
			return;
		var toTarget = targetPos - transform.position;
		if (toTarget.magnitude > 0.05f)
		{
			transform.rotation = Quaternion.RotateTowards(transform.rotation, Quaternion.LookRotation(toTarget), turnSpeed * Time.deltaTime);
			transform.position = Vector3.MoveTowards(transform.position, targetPos, moveSpeed * Time.deltaTime);
		}
		currentLifeTime -= Time.deltaTime;
		if (currentLifeTime <= 0)
		{
			isMoving = false;
			gameObject.SetActive(false);
		}
	}
}
