using UnityEngine;

/// <summary>
/// Fits the parent around this fitted element (a label sized to its content): ResetCaculator gives the parent this
/// element's size plus parentSizeOffset, the room the parent's frame and icons take.
/// </summary>
public class ContentSizeFitterHelper : MonoBehaviour
{
	public Vector2 parentSizeOffset;

	public void ResetCaculator()
	{
		RectTransform rt = (RectTransform)transform;
		RectTransform parentRt = (RectTransform)transform.parent;
		parentRt.sizeDelta = rt.sizeDelta + parentSizeOffset;
	}
}
