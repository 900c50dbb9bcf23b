// Stands in for Android.Content and Android.Content.PM of Mono.Android: Context, Intent, PackageManager.
using System;
using System.Collections.Generic;
using Android.Content.PM;
using Android.OS;

namespace Android.Content
{
    [Flags]
    public enum ActivityFlags
    {
        NewTask = 0x10000000
    }

    public class ActivityNotFoundException : Exception
    {
        public ActivityNotFoundException(String message) : base(message)
        {
        }
    }

    public sealed class ComponentName : Java.Lang.Object
    {
        public ComponentName(String packageName, String className)
        {
            PackageName = packageName;
            ClassName = className;
        }

        public String PackageName { get; }

        public String ClassName { get; }

        public override String ToString() => PackageName + "/" + ClassName;
    }

    public class Intent : Java.Lang.Object
    {
        public const String ActionMain = "android.intent.action.MAIN";
        public const String ActionView = "android.intent.action.VIEW";

        public Intent()
        {
        }

        public Intent(String action)
        {
            Action = action;
        }

        public String Action { get; set; }

        public Android.Net.Uri Data { get; set; }

        public ActivityFlags Flags { get; set; }

        /// <summary>
        /// In this stub Extras is a non-null Bundle even when no extra was added, whereas Android's
        /// Intent.getExtras returns null until one is added.
        /// </summary>
        public Bundle Extras { get; } = new Bundle();

        public Intent SetData(Android.Net.Uri data)
        {
            Data = data;
            return this;
        }

        public Intent AddFlags(ActivityFlags flags)
        {
            Flags |= flags;
            return this;
        }

        public Intent PutExtra(String name, String value)
        {
            Extras.PutString(name, value);
            return this;
        }

        public String GetStringExtra(String name) => Extras.GetString(name);

        /// <summary>
        /// The activity that would handle this intent, or null when none is installed.
        /// </summary>
        public ComponentName ResolveActivity(PackageManager packageManager) => packageManager.Resolve(this);

        public override String ToString() => "Intent { act=" + Action + (Data != null ? " dat=" + Data : "") + " }";
    }

    public abstract class Context : Java.Lang.Object
    {
        public const String InputMethodService = "input_method";

        /// <summary>
        /// Raised for each activity started through any context: the phone shows what would open.
        /// </summary>
        public static event EventHandler<Intent> ActivityStarted;

        public virtual String PackageName => Android.App.Application.Context.PackageName;

        public PackageManager PackageManager => PackageManager.Current;

        public virtual Object GetSystemService(String name)
        {
            // This stub returns only the input method service and gives null for any other name,
            // whereas Android returns the named system service.
            return name == InputMethodService ? Android.Views.InputMethods.InputMethodManager.Current : null;
        }

        public virtual void StartActivity(Intent intent)
        {
            if (intent.ResolveActivity(PackageManager) == null)
                throw new ActivityNotFoundException("No Activity found to handle " + intent);
            ActivityStarted?.Invoke(this, intent);
        }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class IntentFilterAttribute : Attribute
    {
        public IntentFilterAttribute(String[] actions)
        {
            Actions = actions;
        }

        public String[] Actions { get; }

        public String[] Categories { get; set; }

        public String DataScheme { get; set; }

        public String DataHost { get; set; }

        public String DataPathPrefix { get; set; }
    }
}

namespace Android.Content.PM
{
    public enum Permission
    {
        Denied = -1,
        Granted = 0
    }

    /// <summary>
    /// Knows which activity handles which intent action: the system settings screens of a phone.
    /// </summary>
    public class PackageManager : Java.Lang.Object
    {
        private const String SettingsPackage = "com.android.settings";
        private readonly Dictionary<String, ComponentName> _handlers = new Dictionary<String, ComponentName>();

        public static PackageManager Current { get; } = new PackageManager();

        private PackageManager()
        {
            foreach (String action in new[] { "android.settings.SETTINGS", "android.settings.BLUETOOTH_SETTINGS",
                "android.settings.LOCATION_SOURCE_SETTINGS", "android.settings.APPLICATION_DETAILS_SETTINGS",
                "android.settings.NFC_SETTINGS", "android.settings.WIRELESS_SETTINGS" })
                _handlers[action] = new ComponentName(SettingsPackage, action);
            _handlers[Intent.ActionView] = new ComponentName("com.android.browser", "BrowserActivity");
        }

        /// <summary>
        /// This stub resolves by action alone against the fixed table above, ignoring data,
        /// categories and installed apps, unlike Android's package manager, which matches intent
        /// filters.
        /// </summary>
        internal ComponentName Resolve(Intent intent)
        {
            return intent.Action != null && _handlers.TryGetValue(intent.Action, out ComponentName component) ? component : null;
        }
    }
}
