// Stand-in for UnityEngine.EventSystems.EventSystem (Unity UI): the input dispatcher the code only enables or disables.
namespace UnityEngine.EventSystems
{
    public class EventSystem : MonoBehaviour { }
}
