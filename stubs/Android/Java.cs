// Stands in for the Java.Lang and Java.Util bindings of Mono.Android (the members EldaDor.Android calls).
using System;
using System.Globalization;

namespace Java.Lang
{
    public class Object : IDisposable
    {
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(Boolean disposing)
        {
        }
    }
}

namespace Java.Util
{
    public sealed class Locale : Java.Lang.Object
    {
        private readonly String _tag;

        private Locale(String tag)
        {
            _tag = tag;
        }

        /// <summary>
        /// The device language, taken from the culture the phone runs in ("de_CH"); none gives "en_US".
        /// </summary>
        public static Locale Default
        {
            get
            {
                String name = CultureInfo.CurrentUICulture.Name;
                return new Locale(String.IsNullOrEmpty(name) ? "en_US" : name.Replace('-', '_'));
            }
        }

        public override String ToString()
        {
            return _tag;
        }
    }
}
