using UnityEngine;

// The base of the game's key-handling behaviours: on Awake it joins InputManager's key processors, which get each key
// in the order they woke until one takes it.
public class BaseGameObject : MonoBehaviour, KeyProcessorInterface
{
	protected virtual void Awake()
	{
		InputManager.processors.Add(this);
	}

	protected virtual void Start()
	{
	}

	protected virtual void Update()
	{
	}

	public virtual bool ProcessKey(KeyCode key)
	{
		return false;
	}
}
