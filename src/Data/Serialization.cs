/*
 * Constants for the current and the minimum supported serialization version numbers.
 */
namespace Data
{
    public static class Serialization
    {
        public static readonly int currentSerializationVersion = 9;
        public static readonly int minSupportedSerializationVersion = 1;
    }
}
