/*
 * Every call returns a new element; nothing is reused.
 */
namespace PelviVio.Serialization
{
    public class JsonPool
    {
        public JsonObject GetObject()
        {
            return new JsonObject();
        }

        public JsonPrimitive GetPrimitive()
        {
            return new JsonPrimitive();
        }
    }
}
