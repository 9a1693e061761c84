/*
 * Filters a name field while typing, keeping only ASCII letters, digits and spaces and collapsing
 * runs of whitespace to one space; ends are trimmed when editing finishes.
 */
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;


    public class InputFieldUserName :MonoBehaviour
    {
        public InputField inputField;
        public void OnValueChanged(string str)
        {
            inputField.text = Regex.Replace(Regex.Replace(str, "[^0-9a-zA-Z ]+", string.Empty), @"\s+", " ");
        }
    public void OnEndEdit(string str)
    {
        inputField.text = str.Trim();
    }
}
