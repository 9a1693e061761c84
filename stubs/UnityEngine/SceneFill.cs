// Stand-in for a Unity scene's serialized references (Unity engine): scenes are not written, so a loaded scene is filled as
// a blank scene would be. Every null serialized field of the game's components that holds one of the game's own component
// types points at the scene's object of that type if there is one; any other component or GameObject field gets a new blank
// child object carrying that component; [Serializable] plain class fields get a new instance; strings, arrays and lists are empty.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class SceneFill
    {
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

        static void FillObject(object target, GameObject owner, Queue<GameObject> todo, int depth)
        {
            for (Type t = target.GetType(); t != null && !IsStub(t); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!Serialized(f) || !(f.GetValue(target) is null)) continue;
                    object value = Make(f, owner, todo, depth);
                    if (value != null) f.SetValue(target, value);
                }
        }

        static object Make(FieldInfo f, GameObject owner, Queue<GameObject> todo, int depth)
        {
            Type type = f.FieldType;
            if (type == typeof(string)) return "";
            if (type.IsArray) return Array.CreateInstance(type.GetElementType(), 0);
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)) return Activator.CreateInstance(type);
            if (type == typeof(GameObject)) return Child(f.Name, owner, todo);
            if (typeof(Component).IsAssignableFrom(type))
            {
                if (!IsStub(type))
                {
                    IEnumerable<Component> candidates = owner.IsAsset
                        ? owner.transform.root.GetComponentsInChildren<Component>(true) : Engine.AllOfType<Component>(true);
                    Object found = candidates.FirstOrDefault(c => type.IsInstanceOfType(c));
                    if (found != null) return found;
                }
                if (type.IsAbstract) return null;
                GameObject child = Child(f.Name, owner, todo);
                return child.AddComponent(type);
            }
            if (depth < 7 && type.IsClass && !typeof(Object).IsAssignableFrom(type) && type.IsDefined(typeof(SerializableAttribute), false)
                && type.GetConstructor(Type.EmptyTypes) != null && !typeof(Delegate).IsAssignableFrom(type))
            {
                object value = Activator.CreateInstance(type);
                if (!IsStub(type)) FillObject(value, owner, todo, depth + 1);
                return value;
            }
            return null;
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
