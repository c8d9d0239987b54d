// Replacement for LitJson's JsonData and IJsonWrapper: a JSON value (object, array, string, number, boolean
// or null) built from System.Text.Json's parse; objects keep their keys in order.
using System;
using System.Collections.Generic;
using System.Text.Json;

namespace LitJson
{
    /// <summary>
    /// Empty here, unlike LitJson, whose IJsonWrapper extends IList and IOrderedDictionary and
    /// declares type tests, setters and ToJson.
    /// </summary>
    public interface IJsonWrapper { }

    public class JsonData : IJsonWrapper
    {
        OrderedDictionary<string, JsonData> m_object;
        object m_value;     // a List<JsonData> for an array, else the scalar (null for null)

        /// <summary>
        /// A JSON null gives a JsonData with no value here, where LitJson gives a null reference.
        /// </summary>
        internal JsonData(JsonElement e)
        {
            switch (e.ValueKind)
            {
                case JsonValueKind.Object:
                    m_object = new OrderedDictionary<string, JsonData>();
                    foreach (JsonProperty p in e.EnumerateObject()) m_object[p.Name] = new JsonData(p.Value);
                    break;
                case JsonValueKind.Array:
                    List<JsonData> list = new List<JsonData>();
                    foreach (JsonElement a in e.EnumerateArray()) list.Add(new JsonData(a));
                    m_value = list;
                    break;
                case JsonValueKind.String: m_value = e.GetString(); break;
                case JsonValueKind.Number:
                    if (e.TryGetInt32(out int i)) m_value = i;
                    else if (e.TryGetInt64(out long l)) m_value = l;
                    else m_value = e.GetDouble();
                    break;
                case JsonValueKind.True: m_value = true; break;
                case JsonValueKind.False: m_value = false; break;
            }
        }

        public ICollection<string> Keys
        {
            get
            {
                if (m_object == null) throw new InvalidOperationException("JsonData is not an object");
                return m_object.Keys;
            }
        }

        public JsonData this[string key]
        {
            get
            {
                if (m_object == null) throw new InvalidOperationException("JsonData is not an object");
                return m_object[key];
            }
        }

        public static explicit operator int(JsonData data)
        {
            if (data.m_value is int i) return i;
            throw new InvalidCastException("JsonData does not hold an int");
        }
    }
}
