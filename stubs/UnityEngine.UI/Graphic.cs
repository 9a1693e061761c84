// Stand-in for UnityEngine.UI.Graphic (Unity UI): the base of drawn UI pieces; holds its color and raycast flag, draws nothing.
namespace UnityEngine.UI
{
    public abstract class Graphic : MonoBehaviour
    {
        public Color color = Color.white;
        public bool raycastTarget = true;

        public RectTransform rectTransform { get { return (RectTransform)transform; } }

        // Fades the canvas renderer's alpha, which only changes what is drawn; the stand-in draws nothing.
        public void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale) { }
    }
}
