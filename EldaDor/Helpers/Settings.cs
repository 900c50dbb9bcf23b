/*
 * Typed static accessors over Xamarin.Essentials Preferences, the platform's persistent key-value
 * store, for user settings and the upload server details. Each property reads its key on every
 * access with a fallback default, so nothing is cached here. The first three settings can be read
 * and written, while the server, user and password values are only read.
 */
namespace EldaDor.Helpers
{
    public static class Settings
    {
        #region Setting Constants

        /// <summary>
        /// Values are stored under these keys, so renaming one makes a stored value unreachable and
        /// its getter falls back to the default.
        /// </summary>
        private const string KeyShowLocationSetting = "show_location_setting";
        private const string KeyEmailAddress = "email_address";
        private const string KeyStopPin = "stop_pin";
        private const string KeyCloudServer = "cloud_server";
        private const string KeyCloudUser = "cloud_user";
        private const string KeyCloudPassword = "cloud_password";

        #endregion

        #region Fields

        private static readonly bool ShowLocationSettingDefaultValue = false;
        private static readonly string EmailAddressDefaultValue = string.Empty;
        private static readonly string StopPinDefaultValue = string.Empty;
        private static readonly string CloudServerDefaultValue = "https://webdav.hidrive.strato.com";

        #endregion

        public static bool ShowLocationSetting
        {
            get => Xamarin.Essentials.Preferences.Get(KeyShowLocationSetting, ShowLocationSettingDefaultValue);
            set => Xamarin.Essentials.Preferences.Set(KeyShowLocationSetting, value);
        }

        public static string EmailAddresses
        {
            get => Xamarin.Essentials.Preferences.Get(KeyEmailAddress, EmailAddressDefaultValue);
            set => Xamarin.Essentials.Preferences.Set(KeyEmailAddress, value);
        }

        public static string StopPin
        {
            get => Xamarin.Essentials.Preferences.Get(KeyStopPin, StopPinDefaultValue);
            set => Xamarin.Essentials.Preferences.Set(KeyStopPin, value);
        }

        /// <summary>
        /// The WebDAV server the readings are uploaded to, and its credentials.
        /// </summary>
        public static string CloudServer => Xamarin.Essentials.Preferences.Get(KeyCloudServer, CloudServerDefaultValue);

        /// <summary>
        /// With no stored value, user and password come back as empty strings rather than null.
        /// </summary>
        public static string CloudUser => Xamarin.Essentials.Preferences.Get(KeyCloudUser, string.Empty);

        public static string CloudPassword => Xamarin.Essentials.Preferences.Get(KeyCloudPassword, string.Empty);
    }
}
