/*
 * Round trip: read from a JsonElement, write with elements taken from a JsonPool.
 */
namespace PelviVio.Serialization
{
    public interface IJsonSerializable
    {
        void FromJsonElement(JsonElement element);

        JsonElement ToJsonElement(JsonPool pool);
    }
}
