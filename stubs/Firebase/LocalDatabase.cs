// Stands in for the Firebase Realtime Database server (Firebase.Database): the game's server is not rebuilt. The database
// is one JSON tree kept in a file, FIREBASE_DB_FILE, else firebase-db.json in Application.persistentDataPath, so a later
// run, or another player with another data folder pointed at the same file, sees what was written before. The file is
// read again whenever another process has changed it, and written after every change.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using UnityEngine;

namespace Firebase.Database
{
    internal static class LocalDatabase
    {
        static readonly object sync = new object();
        static JsonObject root;
        static string loadedPath;
        static DateTime loadedStamp;
        static long loadedLength;

        public static string FilePath
        {
            get
            {
                string file = Environment.GetEnvironmentVariable("FIREBASE_DB_FILE");
                return string.IsNullOrEmpty(file) ? Path.Combine(Application.persistentDataPath, "firebase-db.json") : file;
            }
        }

        static void Refresh()
        {
            string path = FilePath;
            bool exists = File.Exists(path);
            DateTime stamp = exists ? File.GetLastWriteTimeUtc(path) : DateTime.MinValue;
            long length = exists ? new FileInfo(path).Length : 0;
            if (root != null && path == loadedPath && stamp == loadedStamp && length == loadedLength)
                return;
            root = exists ? JsonNode.Parse(File.ReadAllText(path)) as JsonObject : null;
            if (root == null)
                root = new JsonObject();
            loadedPath = path;
            loadedStamp = stamp;
            loadedLength = length;
        }

        static void Save()
        {
            string dir = Path.GetDirectoryName(Path.GetFullPath(loadedPath));
            Directory.CreateDirectory(dir);
            File.WriteAllText(loadedPath, root.ToJsonString());
            loadedStamp = File.GetLastWriteTimeUtc(loadedPath);
            loadedLength = new FileInfo(loadedPath).Length;
        }

        public static string[] Split(string path)
        {
            return (path ?? string.Empty).Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
        }

        // A copy of the node at the path, or null where nothing is stored.
        public static JsonNode Get(string[] path)
        {
            lock (sync)
            {
                Refresh();
                JsonNode node = Find(path);
                return node == null ? null : node.DeepClone();
            }
        }

        static JsonNode Find(string[] path)
        {
            JsonNode node = root;
            foreach (string key in path)
            {
                JsonObject obj = node as JsonObject;
                if (obj == null || !obj.TryGetPropertyValue(key, out node) || node == null)
                    return null;
            }
            return node;
        }

        // Writes each (path, value) pair; a null value removes what is there. All or nothing, then one save.
        public static void Write(IEnumerable<KeyValuePair<string[], JsonNode>> writes)
        {
            lock (sync)
            {
                Refresh();
                foreach (KeyValuePair<string[], JsonNode> w in writes)
                    Put(w.Key, w.Value);
                Save();
            }
        }

        static void Put(string[] path, JsonNode value)
        {
            if (path.Length == 0)
            {
                root = value as JsonObject ?? new JsonObject();
                return;
            }
            JsonObject parent = root;
            for (int i = 0; i < path.Length - 1; i++)
            {
                JsonObject next = parent[path[i]] as JsonObject;
                if (next == null)
                {
                    if (value == null)
                        return;
                    next = new JsonObject();
                    parent[path[i]] = next;
                }
                parent = next;
            }
            if (value == null)
                parent.Remove(path[path.Length - 1]);
            else
                parent[path[path.Length - 1]] = value;
            Prune(root, path, 0);
        }

        // The server keeps no empty objects: they go once their last child goes.
        static void Prune(JsonObject obj, string[] path, int depth)
        {
            if (depth >= path.Length)
                return;
            JsonObject child = obj[path[depth]] as JsonObject;
            if (child == null)
                return;
            Prune(child, path, depth + 1);
            if (child.Count == 0)
                obj.Remove(path[depth]);
        }

        // A value the client may store: null, strings, booleans, numbers, maps with string keys and lists (kept as maps
        // keyed "0", "1", ... as the server does).
        public static JsonNode ToNode(object value)
        {
            if (value == null)
                return null;
            if (value is string s)
                return JsonValue.Create(s);
            if (value is bool b)
                return JsonValue.Create(b);
            if (value is int || value is long || value is short || value is byte || value is uint || value is sbyte || value is ushort)
                return JsonValue.Create(Convert.ToInt64(value));
            if (value is ulong ul)
                return JsonValue.Create((double)ul);
            if (value is float || value is double || value is decimal)
            {
                double d = Convert.ToDouble(value);
                if (d == Math.Floor(d) && Math.Abs(d) < 9e15)
                    return JsonValue.Create((long)d);
                return JsonValue.Create(d);
            }
            if (value is IDictionary dict)
            {
                JsonObject obj = new JsonObject();
                foreach (DictionaryEntry e in dict)
                {
                    JsonNode child = ToNode(e.Value);
                    if (child != null)
                        obj[Convert.ToString(e.Key)] = child;
                }
                return obj.Count == 0 ? null : obj;
            }
            if (value is IEnumerable list)
            {
                JsonObject obj = new JsonObject();
                int i = 0;
                foreach (object item in list)
                {
                    JsonNode child = ToNode(item);
                    if (child != null)
                        obj[i.ToString()] = child;
                    i++;
                }
                return obj.Count == 0 ? null : obj;
            }
            throw new ArgumentException("Firebase cannot store a value of type " + value.GetType().Name);
        }

        // As the server answers: a map whose keys are exactly 0..n-1 comes back as a list.
        public static JsonNode ToAnswer(JsonNode node)
        {
            JsonObject obj = node as JsonObject;
            if (obj == null)
                return node == null ? null : node.DeepClone();
            List<KeyValuePair<string, JsonNode>> children = obj.ToList();
            HashSet<string> keys = new HashSet<string>(children.Select(c => c.Key));
            bool isList = children.Count > 0;
            for (int i = 0; i < children.Count && isList; i++)
                isList = keys.Contains(i.ToString());
            if (isList)
            {
                JsonArray arr = new JsonArray();
                for (int i = 0; i < children.Count; i++)
                    arr.Add(ToAnswer(obj[i.ToString()]));
                return arr;
            }
            JsonObject ret = new JsonObject();
            foreach (KeyValuePair<string, JsonNode> kv in children)
                ret[kv.Key] = ToAnswer(kv.Value);
            return ret;
        }

        // The server's order of keys: keys that are whole numbers first, by value, then the rest as text.
        public static int CompareKeys(string a, string b)
        {
            bool ai = long.TryParse(a, out long an), bi = long.TryParse(b, out long bn);
            if (ai && bi)
                return an.CompareTo(bn);
            if (ai != bi)
                return ai ? -1 : 1;
            return string.CompareOrdinal(a, b);
        }

        // The server's order of values: nothing, false, true, numbers, text, maps.
        public static int CompareValues(JsonNode a, JsonNode b)
        {
            int ra = Rank(a), rb = Rank(b);
            if (ra != rb)
                return ra.CompareTo(rb);
            switch (ra)
            {
                case 3:
                    return double.Parse(a.ToJsonString(), CultureInfo.InvariantCulture).CompareTo(double.Parse(b.ToJsonString(), CultureInfo.InvariantCulture));
                case 4:
                    return string.CompareOrdinal(a.GetValue<string>(), b.GetValue<string>());
                default:
                    return 0;
            }
        }

        static int Rank(JsonNode n)
        {
            if (n == null)
                return 0;
            if (n is JsonObject || n is JsonArray)
                return 5;
            System.Text.Json.JsonValueKind kind = n.GetValueKind();
            if (kind == System.Text.Json.JsonValueKind.False)
                return 1;
            if (kind == System.Text.Json.JsonValueKind.True)
                return 2;
            if (kind == System.Text.Json.JsonValueKind.Number)
                return 3;
            return 4;
        }
    }
}
