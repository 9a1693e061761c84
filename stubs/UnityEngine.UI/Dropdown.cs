// Stand-in for UnityEngine.UI.Dropdown (Unity UI): holds its list of options.
using System.Collections.Generic;

namespace UnityEngine.UI
{
    public class Dropdown : Selectable
    {
        public class OptionData
        {
            public string text;
            public OptionData(string text) { this.text = text; }
        }

        public List<OptionData> options = new List<OptionData>();

        public void ClearOptions() { options.Clear(); }
    }
}
