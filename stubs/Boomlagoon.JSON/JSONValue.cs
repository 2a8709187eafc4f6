// A small stand-in for the JSON library the engine was written against. It covers only the
// members the engine calls, and parses with System.Text.Json.
using System.Text.Json;

namespace Boomlagoon.JSON
{
    /// <summary>
    /// One value of a JSON array, read as the kind the caller expects.
    /// </summary>
    public class JSONValue
    {
        private readonly JsonElement _element;

        internal JSONValue(JsonElement element)
        {
            _element = element;
        }

        /// <summary>
        /// The value as an object; null when it is not an object.
        /// </summary>
        public JSONObject Obj
        {
            get { return _element.ValueKind == JsonValueKind.Object ? new JSONObject(_element) : null; }
        }

        /// <summary>
        /// The value as a string; null when it is not a string.
        /// </summary>
        public string Str
        {
            get { return _element.ValueKind == JsonValueKind.String ? _element.GetString() : null; }
        }

        /// <summary>
        /// The value as a number; NaN when it is not a number.
        /// </summary>
        public double Number
        {
            get { return _element.ValueKind == JsonValueKind.Number ? _element.GetDouble() : double.NaN; }
        }
    }
}
