/*
 * Ushort versions: a byte swap (0x1234 becomes 0x3412) and clamping to minimum..maximum.
 */
namespace CommonExtension
{
    public static class ShortExtension
    {
        public static ushort Swap(this ushort value)
        {
            return (ushort)(((value & 0xFF00) >> 8) |
                            ((value & 0x00FF) << 8));
        }

        public static ushort IsWithin(this ushort value, ushort minimum, ushort maximum)
        {
            if (value < minimum) return minimum;
            if (value > maximum) return maximum;
            return value;
        }
    }
}
