namespace EldaDor.Droid.Implementations
{
    /// <summary>
    /// A hyphenated culture tag such as "de-CH", split into its language code.
    /// </summary>
    public class PlatformCulture
    {
        public PlatformCulture(string platformCultureString)
        {
            LanguageCode = platformCultureString.Split('-')[0];
        }

        public string LanguageCode { get; }
    }
}
