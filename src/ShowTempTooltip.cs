/*
 * Makes its object show a simple tooltip with the configured text, offset, anchor and lifetime
 * when tapped. It listens to the Button's click if there is one, otherwise to a pointer-down
 * trigger that it adds.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ShowTempTooltip : MonoBehaviour {
	public string content;
	public Vector3 offset;
	public bool isAutoHide = true;
	public float lifeTime = -1f;
	public Transform attachObject;
	
	EventTrigger trigger;
	Button btn;

	// Use this for initialization
	void Start () {
		btn = gameObject.GetComponent<Button>();

		if(btn != null)
		{
			btn.onClick.AddListener(ShowTooltip);
		}
		else if(trigger == null)
		{
			// Pointer-down fires on press, so the tooltip appears without waiting for release.
			trigger = gameObject.AddComponent<EventTrigger>();
			EventTrigger.Entry entry = new EventTrigger.Entry();
			entry.eventID = EventTriggerType.PointerDown;
			entry.callback.AddListener(OnPointerDown);
			trigger.triggers.Add(entry);
		}
	}

	public void OnPointerDown(BaseEventData data)
	{
		ShowTooltip();
	}

	public void ShowTooltip()
	{
		// The align type is passed as 0 and no hide callback is given.
		GUIManager.instance.ShowSimpleTooltip(content, transform.position, attachObject, isAutoHide, lifeTime, 0, null, offset);
	}
	
	// Update is called once per frame
	void Update () {
	}
}
