// Stand-in for Unity's prefab assets (Unity engine): a prefab is built from Resources/<path>.json where one is there, else
// it is a blank object named like the path's last part. The JSON holds an object: "name", "active", "components" (a
// component type's name to its field values; a value "/a/b" in a component or GameObject field names an object of the
// prefab by its path under the root, "/" the root itself; such a field set to null is None, which the blank fill keeps,
// while an array's null elements are filled) and "children" (objects of the same form).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
    public static class Prefabs
    {
        static readonly Dictionary<string, GameObject> cache = new Dictionary<string, GameObject>();
        static readonly JsonSerializerOptions options = new JsonSerializerOptions { IncludeFields = true };

        internal static GameObject Load(string path, string file)
        {
            if (cache.TryGetValue(path, out GameObject found) && found) return found;
            GameObject root = null;
            Engine.Build(() =>
            {
                root = new GameObject(Path.GetFileName(path)) { isAsset = true };
                if (File.Exists(file))
                {
                    JsonElement json = JsonDocument.Parse(File.ReadAllText(file)).RootElement;
                    List<(Component, JsonElement)> fields = new List<(Component, JsonElement)>();
                    Make(root, json, fields);
                    foreach (var (c, values) in fields) SetFields(c, values, root);
                }
                SceneFill.Fill(new List<GameObject> { root });
            });
            return cache[path] = root;
        }

        static void Make(GameObject go, JsonElement json, List<(Component, JsonElement)> fields)
        {
            if (json.TryGetProperty("name", out JsonElement n)) go.name = n.GetString();
            if (json.TryGetProperty("active", out JsonElement a)) go.SetActive(a.GetBoolean());
            if (json.TryGetProperty("components", out JsonElement comps))
                foreach (JsonProperty p in comps.EnumerateObject())
                {
                    Type type = FindType(p.Name) ?? throw new ArgumentException("No component type " + p.Name);
                    Component c = go.GetComponent(type) ?? go.AddComponent(type);
                    fields.Add((c, p.Value));
                }
            if (json.TryGetProperty("children", out JsonElement children))
                foreach (JsonElement child in children.EnumerateArray())
                {
                    GameObject cgo = new GameObject("child");
                    cgo.transform.SetParent(go.transform, false);
                    Make(cgo, child, fields);
                }
        }

        public static Type FindType(string name)
        {
            return AppDomain.CurrentDomain.GetAssemblies().Select(asm => asm.GetType(name)).FirstOrDefault(t => t != null)
                ?? AppDomain.CurrentDomain.GetAssemblies().SelectMany(asm => { try { return asm.GetTypes(); } catch { return new Type[0]; } })
                    .FirstOrDefault(t => t.Name == name && typeof(Component).IsAssignableFrom(t));
        }

        static void SetFields(object target, JsonElement values, GameObject root)
        {
            foreach (JsonProperty p in values.EnumerateObject())
            {
                MemberInfo m = target.GetType().GetMember(p.Name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic
                    | BindingFlags.FlattenHierarchy).FirstOrDefault(x => x is FieldInfo || x is PropertyInfo)
                    ?? throw new ArgumentException(target.GetType().Name + " has no field " + p.Name);
                Type type = m is FieldInfo f ? f.FieldType : ((PropertyInfo)m).PropertyType;
                object value = p.Value.ValueKind == JsonValueKind.Null && typeof(Object).IsAssignableFrom(type) ? None(type) : Value(type, p.Value, root);
                if (m is FieldInfo fi) fi.SetValue(target, value); else ((PropertyInfo)m).SetValue(target, value);
            }
        }

        // An unset reference: an object that equals null, as a field set to None does in Unity.
        static Object None(Type type)
        {
            Object none = (Object)System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(type);
            none.destroyed = true;
            return none;
        }

        static object Value(Type type, JsonElement json, GameObject root)
        {
            if (typeof(Object).IsAssignableFrom(type) && json.ValueKind == JsonValueKind.String)
            {
                string path = json.GetString();
                if (type == typeof(Sprite) || !path.StartsWith("/")) return Resources.Load(path, type);
                Transform t = path == "/" ? root.transform : root.transform.Find(path.Substring(1));
                return type == typeof(GameObject) ? (object)t.gameObject : t.GetComponent(type);
            }
            if (type.IsArray && json.ValueKind == JsonValueKind.Array)
            {
                JsonElement[] items = json.EnumerateArray().ToArray();
                Array arr = Array.CreateInstance(type.GetElementType(), items.Length);
                for (int i = 0; i < items.Length; i++) arr.SetValue(Value(type.GetElementType(), items[i], root), i);
                return arr;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>) && json.ValueKind == JsonValueKind.Array)
            {
                System.Collections.IList list = (System.Collections.IList)Activator.CreateInstance(type);
                foreach (JsonElement item in json.EnumerateArray()) list.Add(Value(type.GetGenericArguments()[0], item, root));
                return list;
            }
            return JsonSerializer.Deserialize(json.GetRawText(), type, options);
        }
    }
}
