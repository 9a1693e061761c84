// Stand-in for UnityEngine.UI.Text (Unity UI): holds its text and alignment; draws nothing.
namespace UnityEngine.UI
{
    public class Text : Graphic
    {
        string m_Text = "";
        public TextAnchor alignment = TextAnchor.UpperLeft;

        public string text { get { return m_Text; } set { m_Text = value ?? ""; } }
    }
}
