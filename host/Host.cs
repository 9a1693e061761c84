// The start: does the Unity player's part and no more. It holds the Build Settings (Scenes.cs), plays scene 0 or the
// named one, and reads typed commands, one a line: `Object Method [arg ...]`, `key Escape`, `wait 2.5`, `show`, `quit`.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class Host
{
    public static void Main(string[] args)
    {
        Start(args.Length > 0 ? args[0] : null);
        string line;
        while (!Application.isQuitting && (line = Console.In.ReadLine()) != null)
        {
            Console.Out.WriteLine("> " + line);
            if (!Execute(line)) break;
        }
    }

    // Plays scene 0, or the named one, as the editor plays an open scene: the scene loads, then its first frame runs.
    public static void Start(string sceneName = null)
    {
        Scenes.Register();
        if (sceneName == null) SceneManager.LoadScene(0); else SceneManager.LoadScene(sceneName);
        Engine.Frame();
        Engine.Frame();
    }

    // Runs one typed command, then a frame; false on quit.
    public static bool Execute(string line)
    {
        List<string> words = Split(line);
        if (words.Count == 0) return true;
        try
        {
            switch (words[0])
            {
                case "quit": return false;
                case "show": Show(); return true;
                case "wait":
                    int frames = (int)Math.Round(float.Parse(words[1], CultureInfo.InvariantCulture) / Time.frameStep);
                    for (int i = 0; i < frames && !Application.isQuitting; i++) Engine.Frame();
                    return true;
                case "key":
                    Input.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), words[1], true));
                    break;
                default:
                    Engine.RunOnMainThread(() => Call(words[0], words[1], words.Skip(2).ToList()));
                    break;
            }
        }
        catch (Exception ex)
        {
            Debug.LogException(ex is TargetInvocationException && ex.InnerException != null ? ex.InnerException : ex);
        }
        Engine.Frame();
        return true;
    }

    static List<string> Split(string line)
    {
        List<string> words = new List<string>();
        StringBuilder word = null;
        bool quoted = false;
        foreach (char ch in line.Trim())
        {
            if (ch == '"') { quoted = !quoted; word = word ?? new StringBuilder(); }
            else if (char.IsWhiteSpace(ch) && !quoted) { if (word != null) words.Add(word.ToString()); word = null; }
            else (word = word ?? new StringBuilder()).Append(ch);
        }
        if (word != null) words.Add(word.ToString());
        return words;
    }

    // The components a name stands for: those of that type, then those on objects of that name; active ones first.
    // Name#n stands for the n-th active object of that name (the second of a list's items is CardHero#2).
    static IEnumerable<Component> Named(string name)
    {
        int hash = name.LastIndexOf('#'), n;
        if (hash > 0 && int.TryParse(name.Substring(hash + 1), out n))
        {
            List<Component> active = Named(name.Substring(0, hash)).Where(c => c.gameObject.activeInHierarchy).ToList();
            GameObject nth = active.Select(c => c.gameObject).Distinct().ElementAtOrDefault(n - 1);
            return active.Where(c => c.gameObject == nth);
        }
        List<Component> all = Engine.AllOfType<Component>(true).ToList();
        return all.Where(c => c.GetType().Name == name).Concat(all.Where(c => c.gameObject.name == name))
            .OrderBy(c => c.gameObject.activeInHierarchy ? 0 : 1);
    }

    static void Call(string objectName, string methodName, List<string> args)
    {
        foreach (Component target in Named(objectName))
            foreach (MethodInfo m in target.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public)
                .Where(m => m.Name == methodName && m.GetParameters().Length >= args.Count
                    && m.GetParameters().Skip(args.Count).All(p => p.IsOptional || p.IsDefined(typeof(ParamArrayAttribute)))))
            {
                object[] values = m.GetParameters().Select((p, i) => i < args.Count ? Convert(args[i], p.ParameterType)
                    : p.IsDefined(typeof(ParamArrayAttribute)) ? Array.CreateInstance(p.ParameterType.GetElementType(), 0) : p.DefaultValue).ToArray();
                if (values.Contains(Missing)) continue;
                m.Invoke(target, values);
                return;
            }
        throw new ArgumentException("No object " + objectName + " with a public method " + methodName + " taking " + args.Count + " argument(s)");
    }

    static readonly object Missing = new object();

    static object Convert(string word, Type type)
    {
        try
        {
            if (type == typeof(string)) return word;
            if (type.IsEnum) return Enum.Parse(type, word, true);
            if (type == typeof(GameObject)) return Named(word).Select(c => c.gameObject).FirstOrDefault() ?? Missing;
            if (typeof(Component).IsAssignableFrom(type))
                return Named(word).Select(c => c.GetComponent(type)).FirstOrDefault(c => c != null) ?? Missing;
            return System.Convert.ChangeType(word, type, CultureInfo.InvariantCulture);
        }
        catch (Exception) { return Missing; }
    }

    // What the screen shows: the text of every active Text and TextMeshProUGUI, by path.
    static void Show()
    {
        foreach (Component c in Engine.AllOfType<Component>(false))
        {
            string text = (c as UnityEngine.UI.Text)?.text ?? (c as TMPro.TextMeshProUGUI)?.text;
            if (string.IsNullOrEmpty(text) || !((Behaviour)c).enabled) continue;
            string path = c.name;
            for (Transform t = c.transform.parent; t != null; t = t.parent) path = t.name + "/" + path;
            Console.Out.WriteLine(path + ": " + text.Replace("\n", "\\n"));
        }
    }
}
