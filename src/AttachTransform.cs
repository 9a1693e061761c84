/*
 * Each frame, moves this object onto a target's position plus offset and onto its rotation,
 * snapping or easing according to the speed fields.
 */
using UnityEngine;

public class AttachTransform : MonoBehaviour
{
	public float lerpSpeedPos;

	public float lerpSpeedRot;

	public Transform target;
    public Vector3 offsetPos;
	public bool position;

	public bool rotation;

	private void Start()
	{
	}

	private void Update()
	{
		// The Sync methods read target unchecked, so this guard must come before them.
		if (target == null)
		{
			return;
		}
		this.SyncPos(lerpSpeedPos);
		this.SyncRot(lerpSpeedRot);
	}

    public void SyncPos(float lerpSpeedPos = 0f) {
        if (this.position && this.target.position != base.transform.position) {
			if (lerpSpeedPos == 0f) {
                base.transform.position = this.target.position + offsetPos;
			}
			else {
				// Each frame covers a share of the remaining gap: speed 10 at 0.016 s gives t
				// 0.16, so 16 percent.
				base.transform.position = Vector3.Lerp(base.transform.position, this.target.position + offsetPos, Time.deltaTime * lerpSpeedPos);
			}
		}
	}

	public void SyncRot(float lerpSpeedRot = 0f)
	{
		if (this.rotation && this.target.rotation != base.transform.rotation)
		{
			if (lerpSpeedRot == 0f)
			{
				base.transform.rotation = this.target.rotation;
			}
			else
			{
				base.transform.rotation = Quaternion.Lerp(base.transform.rotation, this.target.rotation, Time.deltaTime * lerpSpeedRot);
			}
		}
	}
}
