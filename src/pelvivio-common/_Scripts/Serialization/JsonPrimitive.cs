namespace PelviVio.Serialization
{
    public class JsonPrimitive : JsonElement
    {
        // a double holds every float and int exactly
        public double Value { get; private set; }

        public void SetValue(float value)
        {
            Value = value;
        }

        public void SetValue(int value)
        {
            Value = value;
        }
    }
}
