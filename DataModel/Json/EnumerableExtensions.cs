using System.Linq;
using System.Collections.Generic;

namespace DataModel.Json
{
    /// <summary>
    /// Combines item hash codes in sequence order, so the same items in another order usually give
    /// a different value; an empty sequence yields the seed 487.
    /// </summary>
    internal static class EnumerableExtensions
    {
        /// <summary>
        /// Sequnce seed value.
        /// </summary>
        private const int Seed = 487;

        /// <summary>
        /// Modifier to combine two hash codes.
        /// </summary>
        private const int Modifier = 31;

        /// <summary>
        /// Gets the sequence hash code.
        /// </summary>
        /// <typeparam name="T">type of the elements in the sequence</typeparam>
        /// <param name="sequence">sequence</param>
        /// <returns>a hash code of the sequm of the caculated hashcodes of its items</returns>
        public static int GetSequenceHashCode<T>(this IEnumerable<T> sequence)
        {
            // Arithmetic wraps on overflow in the default unchecked context; a null item throws
            // NullReferenceException, and a null sequence throws ArgumentNullException.
            return sequence.Aggregate(Seed, (current, item) => (current * Modifier) + item.GetHashCode());
        }
    }
}
