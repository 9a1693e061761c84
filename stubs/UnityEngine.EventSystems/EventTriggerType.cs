// Stand-in for UnityEngine.EventSystems.EventTriggerType (Unity UI): which pointer event an EventTrigger entry answers.
namespace UnityEngine.EventSystems
{
    public enum EventTriggerType { PointerEnter = 0, PointerExit = 1, PointerDown = 2, PointerClick = 4 }
}
