/*
 * One button of the right touch pad, holding the action index it presses; its "Icon" child shows
 * the action. A press and a release of the button go to the pad it sits in.
 */
using UnityEngine;

public class AnalogRight_Button : MonoBehaviour
{
	public int index;

	AnalogControlV2Right pad;

	void Awake()
	{
		pad = GetComponentInParent<AnalogControlV2Right>();
	}

	public void OnPress()
	{
		pad.PressButton(index);
	}

	public void OnRelease()
	{
		pad.ReleaseButton(index);
	}
}
