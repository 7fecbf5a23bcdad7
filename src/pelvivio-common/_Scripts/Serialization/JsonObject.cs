/*
 * Named members. Add throws ArgumentException on a duplicate key, and the indexer throws
 * KeyNotFoundException for a missing key. Keys are compared case-sensitively.
 */
using System.Collections.Generic;

namespace PelviVio.Serialization
{
    public class JsonObject : JsonElement
    {
        private readonly Dictionary<string, JsonElement> _members = new Dictionary<string, JsonElement>();

        public JsonElement this[string key]
        {
            get { return _members[key]; }
        }

        public void Add(string key, JsonElement element)
        {
            _members.Add(key, element);
        }
    }
}
