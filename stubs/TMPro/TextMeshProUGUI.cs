// Stand-in for TMPro.TextMeshProUGUI (TextMeshPro): a UI graphic holding its text; draws nothing.
using UnityEngine.UI;

namespace TMPro
{
    public class TextMeshProUGUI : Graphic
    {
        string m_Text = "";

        public string text { get { return m_Text; } set { m_Text = value ?? ""; } }
    }
}
