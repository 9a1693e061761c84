// Stand-in for a Unity scene's serialized references (Unity engine): scenes are not written, so a loaded scene is filled as
// a blank scene would be. Every null serialized field of the game's components that holds one of the game's own component
// types points at the scene's object of that type if there is just one (with several it stays empty); any other component or GameObject field gets a new blank
// child object carrying that component; asset fields (sprites, clips, materials) get a blank placeholder; [Serializable] plain class fields of the game's own types get a new instance (as Unity, no Dictionary or other
// system collection but List); strings, arrays and lists are empty.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class SceneFill
    {
        internal static string sceneName;

        internal static bool Serialized(FieldInfo f)
        {
            return !f.IsStatic && !f.IsInitOnly && !f.IsLiteral && !f.IsNotSerialized
                && (f.IsPublic || f.IsDefined(typeof(SerializeField), false));
        }

        static bool IsStub(Type t) { return t.Assembly == typeof(Object).Assembly; }

        // Fills the objects just built and every blank child made on the way.
        public static void Fill(List<GameObject> roots)
        {
            Queue<GameObject> todo = new Queue<GameObject>();
            foreach (GameObject root in roots)
                foreach (Transform t in root.GetComponentsInChildren<Transform>(true)) todo.Enqueue(t.gameObject);
            while (todo.Count > 0)
            {
                GameObject go = todo.Dequeue();
                foreach (Component c in go.components.ToArray())
                    if (!IsStub(c.GetType())) FillObject(c, go, todo, 0);
            }
        }

        // A field given as a reference to another scene object is filled after the others, so it may point into an
        // object another field of the same component brings (a list's own item).
        static void FillObject(object target, GameObject owner, Queue<GameObject> todo, int depth)
        {
            foreach (bool references in new[] { false, true })
            for (Type t = target.GetType(); t != null && !IsStub(t); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!Serialized(f) || IsReference(f, owner) != references) continue;
                    object current = f.GetValue(target);
                    if (current is Array arr && !(current is byte[]))
                    {
                        // An array the scene gave a size: each empty element is filled like a field of its own.
                        for (int i = 0; i < arr.Length; i++)
                            if (arr.GetValue(i) is null) arr.SetValue(Make(arr.GetType().GetElementType(), f.Name + i, owner, todo, depth, true), i);
                        continue;
                    }
                    if (!(current is null)) continue;
                    object value = Make(f.FieldType, f.Name, owner, todo, depth, false);
                    if (value != null) f.SetValue(target, value);
                }
        }

        static object Make(Type type, string name, GameObject owner, Queue<GameObject> todo, int depth, bool element)
        {
            if (type == typeof(string)) return "";
            if (type.IsArray) return Array.CreateInstance(type.GetElementType(), 0);
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)) return Activator.CreateInstance(type);
            GameObject given = type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type) ? FromSceneData(name, owner, todo) : null;
            // The data may be a container that holds the field's component in a child (a text on its badge).
            if (given != null) return type == typeof(GameObject) ? (object)given : given.GetComponentsInChildren<Component>(true).First(type.IsInstanceOfType);
            if (type == typeof(GameObject)) return Child(name, owner, todo);
            if (typeof(Component).IsAssignableFrom(type))
            {
                if (!IsStub(type) && !element)
                {
                    IEnumerable<Component> candidates = owner.IsAsset
                        ? owner.transform.root.GetComponentsInChildren<Component>(true) : Engine.AllOfType<Component>(true);
                    Component[] found = candidates.Where(c => type.IsInstanceOfType(c)).Take(2).ToArray();
                    if (found.Length == 1) return found[0];
                    if (found.Length > 1) return null; // several could be meant: the field stays empty
                }
                if (type.IsAbstract) return null;
                GameObject child = Child(name, owner, todo);
                return child.AddComponent(type);
            }
            if (typeof(Object).IsAssignableFrom(type) && !type.IsAbstract && type.GetConstructor(Type.EmptyTypes) != null)
            {
                // An asset the scene would point at (a sprite, a clip, a material): missing art is a blank placeholder.
                Object asset = (Object)Activator.CreateInstance(type);
                asset.name = name;
                return asset;
            }
            if (depth < 7 && type.IsClass && !typeof(Object).IsAssignableFrom(type) && type.Assembly != typeof(object).Assembly
                && type.IsDefined(typeof(SerializableAttribute), false)
                && type.GetConstructor(Type.EmptyTypes) != null && !typeof(Delegate).IsAssignableFrom(type))
            {
                object value = Activator.CreateInstance(type);
                if (!IsStub(type)) FillObject(value, owner, todo, depth + 1);
                return value;
            }
            return null;
        }

        static string SceneDataFile(string field, GameObject owner)
        {
            if (sceneName == null || owner.IsAsset) return null;
            return System.IO.Path.Combine(Resources.root, "Scenes/" + sceneName + "/" + PathOf(owner) + "." + field + ".json");
        }

        static bool IsReference(FieldInfo f, GameObject owner)
        {
            // An array is given by its elements' data (typeSummaryOpenAll0, ...).
            Type type = f.FieldType.IsArray ? f.FieldType.GetElementType() : f.FieldType;
            if (type != typeof(GameObject) && !typeof(Component).IsAssignableFrom(type)) return false;
            string file = SceneDataFile(f.FieldType.IsArray ? f.Name + "0" : f.Name, owner);
            return file != null && System.IO.File.Exists(file) && System.IO.File.ReadAllText(file).TrimStart().StartsWith("\"");
        }

        static GameObject FromSceneData(string field, GameObject owner, Queue<GameObject> todo)
        {
            if (sceneName == null || owner.IsAsset) return null;
            string asset = "Scenes/" + sceneName + "/" + PathOf(owner) + "." + field;
            string file = SceneDataFile(field, owner);
            if (!System.IO.File.Exists(file)) return null;
            string json = System.IO.File.ReadAllText(file).Trim();
            if (json.StartsWith("\""))
            {
                // A reference to another object of the scene, by its path from the root.
                string target = System.Text.Json.JsonSerializer.Deserialize<string>(json);
                return Engine.AllOfType<GameObject>(true).First(go => PathOf(go) == target);
            }
            GameObject prefab = Resources.Load<GameObject>(asset);
            GameObject copy = Engine.Clone(prefab, owner.transform);
            // The object keeps the name its data gives (a stat row named after its stat), else it is named after the field.
            copy.name = prefab.name == System.IO.Path.GetFileName(asset) ? field : prefab.name;
            foreach (Transform t in copy.GetComponentsInChildren<Transform>(true)) todo.Enqueue(t.gameObject);
            return copy;
        }

        static string PathOf(GameObject go)
        {
            string path = go.name;
            for (Transform t = go.transform.parent; t != null; t = t.parent) path = t.name + "/" + path;
            return path;
        }

        static GameObject Child(string name, GameObject owner, Queue<GameObject> todo)
        {
            GameObject child = new GameObject(name);
            child.transform.SetParent(owner.transform, false);
            todo.Enqueue(child);
            return child;
        }
    }
}
