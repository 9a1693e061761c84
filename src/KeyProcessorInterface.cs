/*
 * A single-method key handler that takes a Unity KeyCode and answers with a bool.
 */
using UnityEngine;

public interface KeyProcessorInterface
{
	bool ProcessKey(KeyCode key);
}
