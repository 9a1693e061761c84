/*
 * The right touch pad: its buttons attack (0), aim the ranged skill (1), heavy attack (2), aim
 * skill 1 (3) and skill 2 (4), transform (5) and fire the sonic blast (6). A button is pressed
 * through its AnalogRight_Button or by index. currentTouch follows the finger in screen pixels:
 * a press puts it on the pressed button and a drag moves it, so a held skill can be aimed by hand.
 * Turning the pad off releases every held button.
 */
using System.Collections.Generic;
using UnityEngine;

public class AnalogControlV2Right : MonoBehaviour
{
	public delegate void OnButtonDown(int index, bool isOrganic);
	public delegate void OnButtonUp(int index);

	public event OnButtonDown EventOnButtonDown;
	public event OnButtonUp EventOnButtonUp;

	public Touch currentTouch;

	List<int> pressedIndexes = new List<int>();

	public void PressButton(int index)
	{
		if (pressedIndexes.Contains(index))
			return;
		pressedIndexes.Add(index);
		currentTouch.position = GetButtonPosition(index);
		if (EventOnButtonDown != null)
			EventOnButtonDown(index, true);
	}

	/// <summary>
	/// Moves the held finger to the screen point (x, y).
	/// </summary>
	public void DragTouch(float x, float y)
	{
		if (pressedIndexes.Count == 0)
			return;
		currentTouch.position = new Vector2(x, y);
	}

	public void ReleaseButton(int index)
	{
		if (!pressedIndexes.Remove(index))
			return;
		if (EventOnButtonUp != null)
			EventOnButtonUp(index);
	}

	void OnDisable()
	{
		foreach (int index in pressedIndexes.ToArray())
		{
			ReleaseButton(index);
		}
	}

	/// <summary>
	/// A button without its own object is pressed at the pad's position.
	/// </summary>
	Vector2 GetButtonPosition(int index)
	{
		foreach (AnalogRight_Button button in GetComponentsInChildren<AnalogRight_Button>(true))
		{
			if (button.index == index)
				return button.transform.position;
		}
		return transform.position;
	}
}
