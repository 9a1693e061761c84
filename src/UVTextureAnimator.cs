/*
 * Plays a sprite-sheet animation on a renderer's material by moving the texture offset across a
 * grid of Columns x Rows frames at Fps frames per second, looping or stopping on the last frame.
 */
using UnityEngine;

public class UVTextureAnimator : MonoBehaviour
{
	public int Rows = 1;
	public int Columns = 4;
	public float Fps = 30f;
	public bool IsLoop = true;

	private Renderer rend;
	private int index;
	private float timeToNextFrame;

	void Awake()
	{
		rend = GetComponent<Renderer>();
	}

	void OnEnable()
	{
		index = 0;
		timeToNextFrame = 0;
		ApplyFrame();
	}

	void Update()
	{
		if (Fps <= 0)
			return;
		timeToNextFrame -= Time.deltaTime;
		if (timeToNextFrame > 0)
			return;
		timeToNextFrame += 1f / Fps;
		var count = Mathf.Max(1, Rows * Columns);
		if (index + 1 < count)
			index++;
		else if (IsLoop)
			index = 0;
		ApplyFrame();
	}

	/// <summary>
	/// Frame 0 is the top-left cell; frames run left to right, then down.
	/// </summary>
	void ApplyFrame()
	{
		if (rend == null)
			return;
		var cols = Mathf.Max(1, Columns);
		var rows = Mathf.Max(1, Rows);
		var size = new Vector2(1f / cols, 1f / rows);
		var col = index % cols;
		var row = index / cols;
		rend.material.mainTextureScale = size;
		rend.material.mainTextureOffset = new Vector2(col * size.x, 1f - size.y - row * size.y);
	}
}
