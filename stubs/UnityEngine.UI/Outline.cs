// Stand-in for UnityEngine.UI.Outline (Unity UI): holds its effect color and distance; draws nothing.
namespace UnityEngine.UI
{
    public class Outline : MonoBehaviour
    {
        public Color effectColor = new Color(0f, 0f, 0f, 0.5f);
        public Vector2 effectDistance = new Vector2(1f, -1f);
    }
}
