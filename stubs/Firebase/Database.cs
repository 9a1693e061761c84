// Stands in for the Firebase Realtime Database client (Firebase.Database): references, queries and snapshots over the
// local JSON tree (LocalDatabase). Every call is carried out at once and its task is already complete.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;
using System.Threading.Tasks;

namespace Firebase.Database
{
    public class FirebaseDatabase
    {
        static FirebaseDatabase defaultInstance;
        public static FirebaseDatabase DefaultInstance
        {
            get { return defaultInstance ?? (defaultInstance = new FirebaseDatabase()); }
        }

        public DatabaseReference RootReference
        {
            get { return new DatabaseReference(new string[0]); }
        }
    }

    public class Query
    {
        internal readonly string[] path;
        internal string orderByChild;
        internal int limitToLast = -1;

        internal Query(string[] path)
        {
            this.path = path;
        }

        Query With(Action<Query> change)
        {
            Query q = new Query(path) { orderByChild = orderByChild, limitToLast = limitToLast };
            change(q);
            return q;
        }

        public Query OrderByChild(string path)
        {
            return With(q => q.orderByChild = path);
        }

        public Query LimitToLast(int limit)
        {
            return With(q => q.limitToLast = limit);
        }

        public Task<DataSnapshot> GetValueAsync()
        {
            JsonNode node = LocalDatabase.Get(path);
            JsonObject obj = node as JsonObject;
            if (obj != null)
            {
                // Children in the query's order: by the named child's value, or else by key; then the last ones kept.
                List<KeyValuePair<string, JsonNode>> children = obj.ToList();
                string[] childPath = LocalDatabase.Split(orderByChild);
                children.Sort((a, b) =>
                {
                    int c = orderByChild == null ? 0 : LocalDatabase.CompareValues(ChildOf(a.Value, childPath), ChildOf(b.Value, childPath));
                    return c != 0 ? c : LocalDatabase.CompareKeys(a.Key, b.Key);
                });
                if (limitToLast >= 0 && children.Count > limitToLast)
                    children = children.Skip(children.Count - limitToLast).ToList();
                JsonObject ordered = new JsonObject();
                foreach (KeyValuePair<string, JsonNode> kv in children)
                    ordered[kv.Key] = kv.Value == null ? null : kv.Value.DeepClone();
                node = ordered.Count == 0 ? null : ordered;
            }
            return Task.FromResult(new DataSnapshot(node));
        }

        static JsonNode ChildOf(JsonNode node, string[] childPath)
        {
            foreach (string key in childPath)
            {
                JsonObject obj = node as JsonObject;
                if (obj == null || !obj.TryGetPropertyValue(key, out node))
                    return null;
            }
            return node;
        }
    }

    public class DatabaseReference : Query
    {
        static long lastPushTime;
        static readonly int[] lastRandChars = new int[12];
        static readonly Random random = new Random();
        const string PushChars = "-0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZ_abcdefghijklmnopqrstuvwxyz";

        internal DatabaseReference(string[] path) : base(path)
        {
        }

        public string Key
        {
            get { return path.Length == 0 ? null : path[path.Length - 1]; }
        }

        /// <summary>
        /// Keys are not checked here: the real client throws on path segments containing '.', '#',
        /// '$', '[' or ']', while this stub stores them.
        /// </summary>
        public DatabaseReference Child(string pathString)
        {
            return new DatabaseReference(path.Concat(LocalDatabase.Split(pathString)).ToArray());
        }

        // A new child with a key that sorts after every key pushed before it: 8 characters of time, 12 of chance.
        public DatabaseReference Push()
        {
            long now = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
            bool sameTime = now == lastPushTime;
            lastPushTime = now;
            char[] key = new char[20];
            for (int i = 7; i >= 0; i--)
            {
                key[i] = PushChars[(int)(now % 64)];
                now /= 64;
            }
            if (!sameTime)
            {
                for (int i = 0; i < 12; i++)
                    lastRandChars[i] = random.Next(64);
            }
            else
            {
                int i = 11;
                for (; i >= 0 && lastRandChars[i] == 63; i--)
                    lastRandChars[i] = 0;
                if (i >= 0)
                    lastRandChars[i]++;
            }
            for (int i = 0; i < 12; i++)
                key[8 + i] = PushChars[lastRandChars[i]];
            return Child(new string(key));
        }

        public Task SetValueAsync(object value)
        {
            try
            {
                LocalDatabase.Write(new[] { new KeyValuePair<string[], JsonNode>(path, LocalDatabase.ToNode(value)) });
                return Task.CompletedTask;
            }
            catch (Exception e)
            {
                return Task.FromException(e);
            }
        }

        // Each key is a path below this reference; all the writes are made together.
        public Task UpdateChildrenAsync(IDictionary<string, object> update)
        {
            try
            {
                List<KeyValuePair<string[], JsonNode>> writes = new List<KeyValuePair<string[], JsonNode>>();
                foreach (KeyValuePair<string, object> kv in update)
                    writes.Add(new KeyValuePair<string[], JsonNode>(path.Concat(LocalDatabase.Split(kv.Key)).ToArray(), LocalDatabase.ToNode(kv.Value)));
                // Paths in one update are applied in the dictionary's order, so a path and one of
                // its descendants may both be given; the real client rejects such an update as
                // overlapping.
                LocalDatabase.Write(writes);
                return Task.CompletedTask;
            }
            catch (Exception e)
            {
                return Task.FromException(e);
            }
        }
    }

    public class DataSnapshot
    {
        readonly JsonNode node;

        internal DataSnapshot(JsonNode node)
        {
            this.node = node;
        }

        public bool Exists
        {
            get { return node != null; }
        }

        // The stored value as the client gives it: string, bool, long, double, or maps and lists of these.
        public object Value
        {
            get { return ToValue(LocalDatabase.ToAnswer(node)); }
        }

        static object ToValue(JsonNode n)
        {
            if (n == null)
                return null;
            if (n is JsonObject obj)
                return obj.ToDictionary(kv => kv.Key, kv => ToValue(kv.Value));
            if (n is JsonArray arr)
                return arr.Select(ToValue).ToList();
            switch (n.GetValueKind())
            {
                case System.Text.Json.JsonValueKind.String:
                    return n.GetValue<string>();
                case System.Text.Json.JsonValueKind.True:
                    return true;
                case System.Text.Json.JsonValueKind.False:
                    return false;
                default:
                    string number = n.ToJsonString();
                    long l;
                    if (long.TryParse(number, System.Globalization.NumberStyles.Integer, System.Globalization.CultureInfo.InvariantCulture, out l))
                        return l;
                    return double.Parse(number, System.Globalization.CultureInfo.InvariantCulture);
            }
        }

        public string GetRawJsonValue()
        {
            return node == null ? null : LocalDatabase.ToAnswer(node).ToJsonString();
        }
    }
}
