// Stand-in for UnityEngine.UI.HorizontalLayoutGroup (Unity UI): holds its spacing; lays nothing out.
namespace UnityEngine.UI
{
    public class HorizontalLayoutGroup : MonoBehaviour
    {
        public float spacing;
    }
}
