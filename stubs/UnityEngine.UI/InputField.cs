// Stand-in for UnityEngine.UI.InputField (Unity UI): holds its text, cut to characterLimit when one is set, and raises
// onValueChanged when the text changes.
namespace UnityEngine.UI
{
    public class InputField : Selectable
    {
        string m_Text = "";
        public int characterLimit;
        public OnChangeEvent onValueChanged = new OnChangeEvent();

        [System.Serializable]
        public class OnChangeEvent : Events.UnityEvent<string> { }

        public string text
        {
            get { return m_Text; }
            set
            {
                value = value ?? "";
                if (characterLimit > 0 && value.Length > characterLimit) value = value.Substring(0, characterLimit);
                if (m_Text == value) return;
                m_Text = value;
                onValueChanged.Invoke(value);
            }
        }
    }
}
