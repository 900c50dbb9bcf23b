/*
 * Converts the Android default locale into a .NET CultureInfo and applies a chosen culture to the
 * calling thread. GetCurrentCultureInfo first tries the rewritten full tag, then a fallback built
 * from PlatformCulture's language code, and finally "en".
 */
using System.Globalization;
using System.Threading;
using EldaDor.Droid.Implementations;
using EldaDor.PlatformInterfaces;

[assembly: Xamarin.Forms.Dependency(typeof(Localize))]
namespace EldaDor.Droid.Implementations
{
    public class Localize : ILocalize
    {

        public void SetLocale(CultureInfo cultureInfo)
        {
            // Sets both the formatting culture and the UI culture used for resource lookup, only
            // for the current thread.
            Thread.CurrentThread.CurrentCulture = cultureInfo;
            Thread.CurrentThread.CurrentUICulture = cultureInfo;
        }

        public CultureInfo GetCurrentCultureInfo()
        {
            var androidLocale = Java.Util.Locale.Default;

            // Java locales print as "de_CH", so the underscore becomes a hyphen, giving "de-CH".
            var netLanguage = AndroidToDotnetLanguage(androidLocale.ToString().Replace("_", "-"));
            try
            {
                return new CultureInfo(netLanguage);
            }
            catch (CultureNotFoundException)
            {
                try
                {
                    var fallbackCode = ToDotnetFallbackLanguage(new PlatformCulture(netLanguage));
                    return new CultureInfo(fallbackCode);
                }
                catch (CultureNotFoundException)
                {
                    return new CultureInfo("en");
                }
            }
        }

        private static string AndroidToDotnetLanguage(string androidLanguage)
        {
            string netLanguage = androidLanguage;
            // Rewrites a few Android tags to the names passed to CultureInfo. For example "in-ID"
            // becomes "id-ID" and "ms-MY" becomes "ms"; any other tag passes through unchanged.
            switch (androidLanguage)
            {
                case "ms-BN":
                case "ms-MY":
                case "ms-SG":
                    netLanguage = "ms";
                    break;
                case "in-ID":
                    netLanguage = "id-ID";
                    break;
                case "gsw-CH":
                    netLanguage = "de-CH";
                    break;
            }
            return netLanguage;
        }

        private static string ToDotnetFallbackLanguage(PlatformCulture platCulture)
        {
            string netLanguage = platCulture.LanguageCode;
            // Only "gsw" is rewritten; every other language code is returned as is.
            switch (platCulture.LanguageCode)
            {
                case "gsw":
                    netLanguage = "de-CH";
                    break;
            }
            return netLanguage;
        }
    }
}
