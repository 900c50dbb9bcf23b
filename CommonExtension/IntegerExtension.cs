/*
 * Integer helpers that reverse the byte order of a uint and clamp an int into a range.
 */
namespace CommonExtension
{
    public static class IntegerExtension
    {
        public static uint Swap(this uint value)
        {
            uint returnValue = 0;

            // Each byte moves to its mirrored position, so 0x12345678 becomes 0x78563412.
            returnValue |= (value & 0xFF000000) >> 24;
            returnValue |= (value & 0x00FF0000) >> 8;
            returnValue |= (value & 0x0000FF00) << 8;
            returnValue |= (value & 0x000000FF) << 24;

            return returnValue;
        }

        public static int IsWithin(this int value, int minimum, int maximum)
        {
            // This returns the clamped value rather than a flag.
            if (value < minimum) return minimum;
            if (value > maximum) return maximum;
            return value;
        }
    }
}
