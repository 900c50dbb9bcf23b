// Stands in for the Xamarin.Essentials exceptions FeatureNotSupported, FeatureNotEnabled and Permission.
using System;

namespace Xamarin.Essentials
{
    /// <summary>
    /// Each exception here has only a message constructor, whereas Xamarin.Essentials also offers
    /// parameterless and inner-exception ones.
    /// </summary>
    public class FeatureNotSupportedException : NotSupportedException
    {
        public FeatureNotSupportedException(string message) : base(message) { }
    }

    public class FeatureNotEnabledException : InvalidOperationException
    {
        public FeatureNotEnabledException(string message) : base(message) { }
    }

    public class PermissionException : UnauthorizedAccessException
    {
        public PermissionException(string message) : base(message) { }
    }
}
