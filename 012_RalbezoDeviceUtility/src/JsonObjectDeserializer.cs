/*
 * Passes JSON objects and arrays through unchanged, and turns any other JSON value into null.
 */
using Spring.Json;

namespace Ralbezo.DeviceUtility
{
    public class JsonObjectDeserializer : IJsonDeserializer
    {
        public object Deserialize(JsonValue value, JsonMapper mapper)
        {
            if (value is JsonObject || value is JsonArray)
                return value;
            return null;
        }
    }
}
