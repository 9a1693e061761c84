/*
 * Interpolates the tweened camera's orthographic size linearly between from and to.
 */
using UnityEngine;

public partial class TweenOrthoSize : UITweener {
	public float from;
	public float to;

	protected override void OnUpdate (float factor, bool isFinished)	{
		tweenCamera.orthographicSize = from * (1 - factor) + to * factor;
	}
}
