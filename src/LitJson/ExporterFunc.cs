/*
 * Callback types that write a given value into a JsonWriter.
 */
namespace LitJson
{
    internal delegate void ExporterFunc(
           object obj, JsonWriter writer
           );

    public delegate void ExporterFunc<T>(T obj, JsonWriter writer);
}
