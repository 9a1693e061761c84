using UnityEngine;

/// <summary>
/// Keeps this object at a fixed world offset from a target transform and copies the target's
/// rotation.
/// </summary>
public class StickToBone : MonoBehaviour {

    public Transform target;
    Vector3 offset;

	/// <summary>
	/// The target must be assigned before Awake, because the offset is taken from the starting
	/// positions.
	/// </summary>
	void Awake () {
        offset = transform.position - target.position;
    }

	void Start () {
	
	}
	
	void Update () {
	}

    /// <summary>
    /// Running in LateUpdate follows the target after it has moved this frame. The offset is not
    /// rotated with the target.
    /// </summary>
    void LateUpdate()
    {
        transform.position = target.position + offset;
        transform.rotation = target.rotation;
    }
}
