// Stand-in for UnityEngine.UI.CanvasScaler (Unity UI): a component the code only holds; it scales nothing.
namespace UnityEngine.UI
{
    public class CanvasScaler : MonoBehaviour { }
}
