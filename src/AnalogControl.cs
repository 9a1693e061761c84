/*
 * The left touch pad. A touch is given as its offset from the pad's centre in pad units (-1 to 1
 * on each axis) and falls into one of five zones: the centre (index 0, the guard), right (1), down
 * (2), left (3) and up (4). A new touch presses its zone as an organic press. As a joystick,
 * sliding the touch into another zone releases the old zone and presses the new one as a
 * non-organic press; as plain buttons, a slide keeps the first zone. Lifting the touch, or turning
 * the pad off, releases the pressed zone.
 */
using UnityEngine;

public class AnalogControl : MonoBehaviour
{
	public delegate void OnButtonDown(int index, bool isOrganic);
	public delegate void OnButtonUp(int index);

	public event OnButtonDown EventOnButtonDown;
	public event OnButtonUp EventOnButtonUp;

	public bool isJoystick = true;
	/// <summary>
	/// Touches closer to the centre than this, in pad units, press the centre zone.
	/// </summary>
	public float deadZone = 0.3f;

	int pressedIndex = -1;

	public void TouchDown(float x, float y)
	{
		TouchUp();
		Press(GetZone(x, y), true);
	}

	public void TouchMove(float x, float y)
	{
		if (pressedIndex < 0 || !isJoystick)
			return;
		int index = GetZone(x, y);
		if (index == pressedIndex)
			return;
		TouchUp();
		Press(index, false);
	}

	public void TouchUp()
	{
		if (pressedIndex < 0)
			return;
		int index = pressedIndex;
		pressedIndex = -1;
		if (EventOnButtonUp != null)
			EventOnButtonUp(index);
	}

	void Press(int index, bool isOrganic)
	{
		pressedIndex = index;
		if (EventOnButtonDown != null)
			EventOnButtonDown(index, isOrganic);
	}

	void OnDisable()
	{
		TouchUp();
	}

	/// <summary>
	/// The longer axis decides the zone: (0.8, 0.5) is right, (0.2, -0.9) is down.
	/// </summary>
	int GetZone(float x, float y)
	{
		if (new Vector2(x, y).magnitude < deadZone)
			return 0;
		if (Mathf.Abs(x) >= Mathf.Abs(y))
			return x > 0f ? 1 : 3;
		return y > 0f ? 4 : 2;
	}
}
