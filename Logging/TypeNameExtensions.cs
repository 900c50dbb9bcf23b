/*
 * Produces readable type names for use as NLog logger names.
 */
using System;

namespace Logging
{
    internal static class TypeNameExtensions
    {
        /// <summary>
        /// Example: List&lt;int&gt; has FullName "System.Collections.Generic.List`1[[System.Int32,
        /// ...]]"; cutting at the backtick and appending argument short names gives
        /// "System.Collections.Generic.List&lt;Int32&gt;". A null FullName yields "unknown".
        /// </summary>
        internal static String GetFriendlyName(this Type type)
        {
            var friendlyName = type.FullName;

            if (friendlyName == null)
                return "unknown";

            if (!type.IsGenericType)
                return friendlyName;

            var iBacktick = friendlyName.IndexOf('`');

            // If no backtick exists, the full name is kept and the argument list is still
            // appended.
            if (iBacktick > 0)
            {
                friendlyName = friendlyName.Remove(iBacktick);
            }

            friendlyName += "<";

            var typeParameters = type.GetGenericArguments();

            for (var i = 0; i < typeParameters.Length; ++i)
            {
                // Arguments use Name, not FullName, so they lose their namespace and nested
                // generic arguments keep their backtick form.
                var typeParamName = typeParameters[i].Name;
                friendlyName += i == 0 ? typeParamName : "," + typeParamName;
            }

            friendlyName += ">";

            return friendlyName;
        }
    }
}
