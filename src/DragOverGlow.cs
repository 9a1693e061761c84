/*
 * Shows a glow image while a drag passes over this object. Pointer enter and exit are wired
 * through an EventTrigger in Awake, and the glow turns off on exit or on any left mouse release.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class DragOverGlow : MonoBehaviour
{
    public Image imgDragGlow;

    void Awake()
    {
        // STEP 1: DISABLE DRAG GLOW
        imgDragGlow.gameObject.SetActive(false);

        // STEP 2: ADD POINTER ENTER LISTENER
        EventTrigger et = gameObject.GetOrAddComponent<EventTrigger>();

        EventTrigger.Entry listenerPointerEnter = new EventTrigger.Entry();
        listenerPointerEnter.eventID = EventTriggerType.PointerEnter;
        // The EventTrigger fires even while this component is disabled, so the handlers check
        // enabled themselves.
        listenerPointerEnter.callback.AddListener(delegate (BaseEventData eventData) { this.OnPointerEnter(eventData); });
        et.triggers.Add(listenerPointerEnter);

        // STEP 3: ADD POINTER EXIT LISTENER
        EventTrigger.Entry listenerPointerExit = new EventTrigger.Entry();
        listenerPointerExit.eventID = EventTriggerType.PointerExit;
        listenerPointerExit.callback.AddListener(delegate (BaseEventData eventData) { this.OnPointerExit(eventData); });
        et.triggers.Add(listenerPointerExit);
    }

    void Update()
    {
        // A drop can end the drag without firing pointer exit, so the release is polled here to
        // clear the glow.
        if(Input.GetMouseButtonUp(0))
        {
            if(imgDragGlow.gameObject.activeSelf)
                imgDragGlow.gameObject.SetActive(false);
        }
    }

    public void OnPointerEnter(BaseEventData data)
    {
        if (GUIManager.draggingObject == null)
        {
            return;
        }

        if (this.enabled == false)
        {
            return;
        }

        PointerEventData pointer = data as PointerEventData;
        // The glow shows only for a real drag: the game-wide dragging object must be set and the
        // pointer must carry a dragged object.
        if (pointer.pointerDrag != null)
        {
            imgDragGlow.gameObject.SetActive(true);
        }
    }

    public void OnPointerExit(BaseEventData data)
    {
        if (this.enabled == false)
        {
            return;
        }

        if (imgDragGlow.gameObject.activeSelf)
        {
            imgDragGlow.gameObject.SetActive(false);
        }
    }
}
