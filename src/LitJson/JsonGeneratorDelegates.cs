/*
 * Delegates that write an object to a JsonWriter, one typed and public, one untyped and internal.
 */
namespace LitJson
{
	public delegate void ExporterFunc<T>(T obj, JsonWriter writer);

	internal delegate void ExporterFunc(object obj, JsonWriter writer);
}
