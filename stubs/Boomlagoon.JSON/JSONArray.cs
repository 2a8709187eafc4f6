// A small stand-in for the JSON library the engine was written against. It covers only the
// members the engine calls, and parses with System.Text.Json.
using System.Collections;
using System.Collections.Generic;
using System.Text.Json;

namespace Boomlagoon.JSON
{
    /// <summary>
    /// A JSON array, enumerated as its values in order.
    /// </summary>
    public class JSONArray : IEnumerable<JSONValue>
    {
        private readonly JsonElement _element;

        internal JSONArray(JsonElement element)
        {
            _element = element;
        }

        public IEnumerator<JSONValue> GetEnumerator()
        {
            foreach (JsonElement value in _element.EnumerateArray())
            {
                yield return new JSONValue(value);
            }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
