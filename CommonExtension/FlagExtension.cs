namespace CommonExtension
{
    public static class FlagExtension
    {
        /// <summary>
        /// Returns a new [Enum] instance with the indicated <paramref name="flag"/> set to <paramref name="set"/>
        /// </summary>
        /// <typeparam name="T">Term to implicitly infer return type</typeparam>
        /// <remarks>This is not type-safe</remarks>
        /// <returns>A new value with the indicated bit flipped</returns>
        public static T SetFlag<T>(this T flags, T flag, bool set)
        {
            // A null value returns default(T) before the enum lookup.
            if (flags == null) return default(T);
            
            // T must be an enum at run time, or GetUnderlyingType throws.
            var underlyingType = System.Enum.GetUnderlyingType(flags.GetType());
            // Both values become the underlying integer so dynamic can bind the bitwise operators.
            dynamic value = System.Convert.ChangeType(flags, underlyingType);
            dynamic intent = System.Convert.ChangeType(flag, underlyingType);
            if (set) value |= intent;
            else value = value & ~intent;
            return (T)value;
        }

        /// <summary>
        /// Returns true if the indicated <paramref name="flag"/> is set in <paramref name="flags"/>
        /// </summary>
        /// <typeparam name="T">Term to implicitly infer flags type</typeparam>
        /// <remarks>This is not type-safe</remarks>
        /// <returns>True if the bit is set on, false if the bit is set off</returns>
        public static bool IsFlagSet<T>(this T flags, T flag)
        {
            if (flags == null) return false;
            
            var underlyingType = System.Enum.GetUnderlyingType(flags.GetType());
            dynamic value = System.Convert.ChangeType(flags, underlyingType);
            dynamic intent = System.Convert.ChangeType(flag, underlyingType);
            // All bits of flag must be on: 0b0101 with 0b0100 is true, with 0b0110 false.
            return (value & intent) == intent;
        }
    }
}
