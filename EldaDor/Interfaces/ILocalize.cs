/*
 * Declares reading and setting the current culture as a CultureInfo.
 */
using System.Globalization;

namespace EldaDor.Interfaces
{
    public interface ILocalize
    {
        CultureInfo GetCurrentCultureInfo();
        void SetLocale(CultureInfo cultureInfo);
    }
}
