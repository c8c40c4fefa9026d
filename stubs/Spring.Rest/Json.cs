// Stand-in for Spring.NET's Spring.Json: a JSON value tree (parsed with System.Text.Json) and a
// mapper that hands values to registered deserializers.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;

namespace Spring.Json
{
    /// <summary>A JSON value: string, number, true/false or null; objects and arrays derive from it.</summary>
    public class JsonValue
    {
        private readonly object value;

        protected JsonValue() { }

        public JsonValue(string value) { this.value = value; }

        private JsonValue(object value, bool raw) { this.value = value; }

        /// <summary>
        /// Apart from IsNull, this stub has no type tests, while Spring.NET's JsonValue also offers
        /// IsString, IsNumber, IsBoolean, IsObject and IsArray.
        /// </summary>
        public virtual bool IsNull => value == null;

        /// <summary>The value as T: string, long, int, double or bool.</summary>
        public T GetValue<T>() => value == null ? default(T) : (T)Convert.ChangeType(value, typeof(T), System.Globalization.CultureInfo.InvariantCulture);

        public static JsonValue Parse(string json)
        {
            using (JsonDocument document = JsonDocument.Parse(json)) return From(document.RootElement);
        }

        private static JsonValue From(JsonElement element)
        {
            switch (element.ValueKind)
            {
                case JsonValueKind.Object:
                    var obj = new JsonObject();
                    foreach (JsonProperty property in element.EnumerateObject()) obj.AddValue(property.Name, From(property.Value));
                    return obj;
                case JsonValueKind.Array:
                    var array = new JsonArray();
                    foreach (JsonElement item in element.EnumerateArray()) array.AddValue(From(item));
                    return array;
                case JsonValueKind.String: return new JsonValue(element.GetString());
                case JsonValueKind.Number: return new JsonValue(element.TryGetInt64(out long l) ? (object)l : element.GetDouble(), true);
                case JsonValueKind.True: return new JsonValue(true, true);
                case JsonValueKind.False: return new JsonValue(false, true);
                default: return new JsonValue(null, true);
            }
        }

        public override string ToString()
        {
            if (value == null) return "null";
            if (value is string s) return JsonSerializer.Serialize(s);
            if (value is bool b) return b ? "true" : "false";
            return Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture);
        }
    }

    public class JsonObject : JsonValue
    {
        private readonly List<KeyValuePair<string, JsonValue>> members = new List<KeyValuePair<string, JsonValue>>();

        public override bool IsNull => false;

        public void AddValue(string name, JsonValue value) => members.Add(new KeyValuePair<string, JsonValue>(name, value));

        /// <summary>The member of that name, or null.</summary>
        public JsonValue GetValue(string name) => members.FirstOrDefault(m => m.Key == name).Value;

        public override string ToString() => "{" + string.Join(",", members.Select(m => JsonSerializer.Serialize(m.Key) + ":" + (m.Value?.ToString() ?? "null"))) + "}";
    }

    public class JsonArray : JsonValue
    {
        private readonly List<JsonValue> items = new List<JsonValue>();

        public override bool IsNull => false;

        public void AddValue(JsonValue value) => items.Add(value);

        public IList<JsonValue> GetValues() => items;

        public override string ToString() => "[" + string.Join(",", items.Select(i => i?.ToString() ?? "null")) + "]";
    }

    public interface IJsonDeserializer
    {
        object Deserialize(JsonValue value, JsonMapper mapper);
    }

    /// <summary>Turns JSON values into objects of the types that have a registered deserializer.</summary>
    public class JsonMapper
    {
        private readonly Dictionary<Type, IJsonDeserializer> deserializers = new Dictionary<Type, IJsonDeserializer>();

        /// <summary>
        /// This stub's mapper only deserializes, while Spring.NET's JsonMapper also registers
        /// serializers and turns objects into JSON.
        /// </summary>
        public void RegisterDeserializer(Type type, IJsonDeserializer deserializer) => deserializers[type] = deserializer;

        public bool CanDeserialize(Type type) => deserializers.ContainsKey(type);

        public T Deserialize<T>(JsonValue value) where T : class
        {
            if (!deserializers.TryGetValue(typeof(T), out IJsonDeserializer deserializer))
                throw new InvalidOperationException("No deserializer registered for " + typeof(T));
            return (T)deserializer.Deserialize(value, this);
        }
    }
}
