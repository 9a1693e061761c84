// Stand-in for UnityEngine.UI.InputField (Unity UI): holds its text, cut to characterLimit when one is set.
namespace UnityEngine.UI
{
    public class InputField : Selectable
    {
        string m_Text = "";
        public int characterLimit;

        public string text
        {
            get { return m_Text; }
            set
            {
                value = value ?? "";
                if (characterLimit > 0 && value.Length > characterLimit) value = value.Substring(0, characterLimit);
                m_Text = value;
            }
        }
    }
}
