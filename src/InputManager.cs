using System.Collections.Generic;
using UnityEngine;

// Reads the device's keys and hands each press to the key processors while keys are enabled; GetMouseButtonDown reads a press
// of the pointer.
public class InputManager : MonoBehaviour
{
	public static InputManager instance;
	public static bool isKeysEnabled = true;
	public static List<BaseGameObject> processors = new List<BaseGameObject>();

	void Awake()
	{
		instance = this;
	}

	void Update()
	{
		if(isKeysEnabled && Input.GetKeyDown(KeyCode.Escape))
		{
			ProcessKey(KeyCode.Escape);
		}
	}

	public static bool GetMouseButtonDown(int button)
	{
		return Input.GetMouseButtonDown(button);
	}

	public bool ProcessKey(KeyCode key)
	{
		processors.RemoveAll(p => p == null);
		foreach(BaseGameObject p in processors.ToArray())
		{
			if(p.isActiveAndEnabled && p.ProcessKey(key))
			{
				return true;
			}
		}
		return false;
	}
}
