/*
 * Declares platform hooks to read and set the current culture.
 */
using System.Globalization;

namespace EldaDor.PlatformInterfaces
{
    public interface ILocalize
    {
        CultureInfo GetCurrentCultureInfo();

        void SetLocale(CultureInfo cultureInfo);
    }
}
