using System.Collections.Generic;
using System.Linq;

namespace DataModel.Email
{
    /// <summary>
    /// E-mail recipients kept as one text: addresses are separated by ';', ',' or white space.
    /// </summary>
    public static class Addresses
    {
        private const string Separator = "; ";
        private static readonly char[] Separators = { ';', ',', ' ', '\t', '\r', '\n' };

        public static IEnumerable<string> ToStringList(string addresses)
        {
            return (addresses ?? string.Empty).Split(Separators).Select(address => address.Trim()).Where(address => address.Length > 0).ToList();
        }

        public static string ToString(IEnumerable<string> addresses)
        {
            return string.Join(Separator, addresses);
        }
    }
}
