/*
 * Runtime checks that throw InvalidOperationException, with a message starting "Assertion failed",
 * when a value is null, a condition is false, or a condition is true. A passing check does
 * nothing.
 */
namespace PelviVio.Debug
{
    public static class Assert
    {
        public static void IsNotNull(object value)
        {
            if (value == null)
            {
                throw new System.InvalidOperationException("Assertion failed: value is null");
            }
        }

        public static void IsTrue(bool condition, string message)
        {
            if (!condition)
            {
                throw new System.InvalidOperationException("Assertion failed: " + message);
            }
        }

        public static void IsFalse(bool condition)
        {
            if (condition)
            {
                throw new System.InvalidOperationException("Assertion failed: condition is true");
            }
        }
    }
}
