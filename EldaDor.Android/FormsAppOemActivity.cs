/*
 * Hosts the Xamarin.Forms app inside an Android activity. A derived activity calls the OnCreate
 * overload with its edition. That overload starts logging, the popup and Forms libraries, and the
 * NFC plugin, then builds App with a callback that registers the platform services and loads it.
 * The App is kept in a static field so the static HandleIntent can notify it. NFC intents arrive
 * through OnResume for the launch intent or OnNewIntent for later ones, and only NDEF_DISCOVERED
 * ones reach the NFC plugin and App. Permission results go to the permissions plugin before the
 * base class.
 */
using Rg.Plugins.Popup;
using System;
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Plugin.Permissions;
using EldaDor.Interfaces;
using Xamarin.Forms.Platform.Android;
using Xamarin.Forms;
using Plugin.Nfc;
using EldaDor.Droid.Implementations;
using EldaDor.Helpers;
using Microsoft.Extensions.DependencyInjection;

namespace EldaDor.Droid
{
    public class FormsAppOemActivity : FormsAppCompatActivity
    {
        private static App _app;
        /// <summary>
        /// This is not an override of OnCreate(Bundle), so derived activities must call it from
        /// their own OnCreate with their edition.
        /// </summary>
        protected void OnCreate(Bundle savedInstanceState, App.OemAppType oemAppType)
        {
            Logger.Initialize();
            base.OnCreate(savedInstanceState);

            Popup.Init(this, savedInstanceState);


            Xamarin.Forms.Forms.Init(this, savedInstanceState);
            // The resolver returns this activity instance, so the NFC plugin works against the
            // activity that hosts App.
            CrossNfc.SetCurrentActivityResolver(() => this);

            _app = new App(services => RegisterPlatformServices(services, oemAppType));

            LoadApplication(_app);
        }

        /// <summary>
        /// The services App resolves from its container; the edition selects the OEM helper.
        /// </summary>
        private static void RegisterPlatformServices(IServiceCollection services, App.OemAppType oemAppType)
        {
            services.AddSingleton<PlatformInterfaces.IExternal, External>();
            services.AddSingleton<PlatformInterfaces.IFileHelper, FileHelper>();
            services.AddSingleton<PlatformInterfaces.ILocalize, Localize>();
            services.AddSingleton<PlatformInterfaces.IMessage, Message>();
            services.AddSingleton<PlatformInterfaces.IPermissionHelper, PermissionHelper>();
            services.AddSingleton<PlatformInterfaces.IKeyboardHelper, KeyboardHelper>();
            services.AddSingleton<ILogHelper, LogHelper>();
            // Only ZalnefenRolog gets OemHelperZalnefen, and every other edition falls back to
            // OemHelperBelmetec.
            if (oemAppType == App.OemAppType.ZalnefenRolog)
                services.AddSingleton<IOemHelper, OemHelperZalnefen>();
            else
                services.AddSingleton<IOemHelper, OemHelperBelmetec>();
        }

        protected override void OnResume()
        {
            base.OnResume();

            // This handles the launch intent. Setting it to null afterwards stops a later resume
            // from reading the same tag again.
            HandleIntent(Intent);

            // Clears the Intent (if everything has already been sorted).
            Intent = null;
        }

        protected override void OnNewIntent(global::Android.Content.Intent intent)
        {
            base.OnNewIntent(intent);

            HandleIntent(intent);
        }

        private static void HandleIntent(global::Android.Content.Intent intent)
        {
            if (intent?.Action != "android.nfc.action.NDEF_DISCOVERED")
                return;

            CrossNfc.OnNewIntent(intent);

            // _app stays null until OnCreate has run, so the null-conditional guards an intent
            // that arrives earlier.
            _app?.OnNfcRead();
        }

        // Android 6.0+
        public override void OnRequestPermissionsResult(int requestCode, string[] permissions,
            [GeneratedEnum] global::Android.Content.PM.Permission[] grantResults)
        {
            PermissionsImplementation.Current.OnRequestPermissionsResult(requestCode, permissions, grantResults);
            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
        }
    }
}
