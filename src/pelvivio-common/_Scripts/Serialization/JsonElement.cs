/*
 * Typed readers that work by casting. A wrong subclass throws InvalidCastException, and AsInt
 * truncates the double toward zero, so 2.9 gives 2.
 */
namespace PelviVio.Serialization
{
    public abstract class JsonElement
    {
        public JsonObject AsJsonObject()
        {
            return (JsonObject)this;
        }

        public float AsFloat()
        {
            return (float)((JsonPrimitive)this).Value;
        }

        public int AsInt()
        {
            return (int)((JsonPrimitive)this).Value;
        }
    }
}
