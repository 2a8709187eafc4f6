// A small stand-in for the JSON library the engine was written against. It covers only the
// members the engine calls, and parses with System.Text.Json.
using System.Text.Json;

namespace Boomlagoon.JSON
{
    /// <summary>
    /// A JSON object, read by key.
    /// </summary>
    public class JSONObject
    {
        private readonly JsonElement _element;

        internal JSONObject(JsonElement element)
        {
            _element = element;
        }

        public static JSONObject Parse(string jsonString)
        {
            using (JsonDocument document = JsonDocument.Parse(jsonString))
            {
                return new JSONObject(document.RootElement.Clone());
            }
        }

        public bool ContainsKey(string key)
        {
            return _element.TryGetProperty(key, out _);
        }

        /// <summary>
        /// The string under the key; null when the key is absent or its value is not a string.
        /// </summary>
        public string GetString(string key)
        {
            return _element.TryGetProperty(key, out JsonElement value) && value.ValueKind == JsonValueKind.String ? value.GetString() : null;
        }

        /// <summary>
        /// True only when the key holds JSON true.
        /// </summary>
        public bool GetBoolean(string key)
        {
            return _element.TryGetProperty(key, out JsonElement value) && value.ValueKind == JsonValueKind.True;
        }

        /// <summary>
        /// The number under the key; NaN when the key is absent or its value is not a number.
        /// </summary>
        public double GetNumber(string key)
        {
            return _element.TryGetProperty(key, out JsonElement value) && value.ValueKind == JsonValueKind.Number ? value.GetDouble() : double.NaN;
        }

        /// <summary>
        /// The object under the key; null when the key is absent or its value is not an object.
        /// </summary>
        public JSONObject GetObject(string key)
        {
            return _element.TryGetProperty(key, out JsonElement value) && value.ValueKind == JsonValueKind.Object ? new JSONObject(value) : null;
        }

        /// <summary>
        /// The array under the key; null when the key is absent or its value is not an array.
        /// </summary>
        public JSONArray GetArray(string key)
        {
            return _element.TryGetProperty(key, out JsonElement value) && value.ValueKind == JsonValueKind.Array ? new JSONArray(value) : null;
        }
    }
}
