using UnityEngine;

public partial class TweenOrthoSize
{
	private Camera mCamera;

	// The camera on this object whose orthographic size is tweened.
	public Camera tweenCamera
	{
		get
		{
			if(mCamera == null)
			{
				mCamera = GetComponent<Camera>();
			}
			return mCamera;
		}
	}
}
