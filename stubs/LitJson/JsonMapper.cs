// Replacement for LitJson's JsonMapper, JsonReader and JsonWriter: ToObject reads a JsonReader's text into a
// JsonData tree, the parsing handed to System.Text.Json. JsonWriter is only named by the exporter delegates
// (src/LitJson); nothing writes JSON.
using System.Text.Json;

namespace LitJson
{
    public class JsonReader
    {
        internal readonly string m_text;

        public JsonReader(string json_text) { m_text = json_text; }
    }

    public class JsonWriter { }

    public static class JsonMapper
    {
        public static JsonData ToObject(JsonReader reader)
        {
            using (JsonDocument doc = JsonDocument.Parse(reader.m_text))
            {
                return new JsonData(doc.RootElement);
            }
        }
    }
}
