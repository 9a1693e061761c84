// Stand-in for UnityEngine.UI.Image (Unity UI): holds its sprite and fill amount; draws nothing.
namespace UnityEngine.UI
{
    public class Image : Graphic
    {
        public Sprite sprite;
        float m_FillAmount = 1f;

        public float fillAmount { get { return m_FillAmount; } set { m_FillAmount = Mathf.Clamp01(value); } }

        // Sizes the rect to the sprite's pixels; placeholder sprites have no pixel size, so the rect keeps its size.
        public void SetNativeSize() { }
    }
}
