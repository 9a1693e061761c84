/*
 * Declares the contract for a JSON value that can act as a list, a dictionary or a scalar. It
 * provides type checks, typed getters and setters, and output as JSON text or through a
 * JsonWriter.
 */
using System.Collections.Specialized;

namespace LitJson
{
    /// <summary>
    /// Inheriting both IList and IDictionary lets one implementer be indexed by position or by key.
    /// </summary>
    public interface IJsonWrapper : System.Collections.IList, System.Collections.Specialized.IOrderedDictionary, System.Collections.ICollection, System.Collections.IEnumerable, System.Collections.IDictionary
    {
        bool IsArray { get; }
        bool IsBoolean { get; }
        bool IsDouble { get; }
        bool IsInt { get; }
        bool IsLong { get; }
        bool IsObject { get; }
        bool IsString { get; }

        bool GetBoolean();
        double GetDouble();
        int GetInt();
        JsonType GetJsonType();
        long GetLong();
        string GetString();

        void SetBoolean(bool val);
        void SetDouble(double val);
        void SetInt(int val);
        void SetJsonType(JsonType type);
        void SetLong(long val);
        void SetString(string val);

        string ToJson();
        void ToJson(JsonWriter writer);
    }
}
