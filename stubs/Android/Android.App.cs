// Stands in for Android.App of Mono.Android: Activity, Application, Instrumentation, [Activity].
using System;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Views;

namespace Android.App
{
    public enum LaunchMode
    {
        Multiple = 0, SingleTop = 1, SingleTask = 2, SingleInstance = 3
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public Boolean MainLauncher { get; set; }
        public Boolean Exported { get; set; }
        public LaunchMode LaunchMode { get; set; }
    }

    public class Application : Context
    {
        private static readonly Application Instance = new Application();
        private String _packageName;

        /// <summary>
        /// The application context.
        /// </summary>
        public static Context Context => Instance;

        public override String PackageName => _packageName;

        /// <summary>
        /// A context that is not an activity starts activities only in a new task.
        /// </summary>
        public override void StartActivity(Intent intent)
        {
            if ((intent.Flags & ActivityFlags.NewTask) == 0)
                throw new Android.Util.AndroidRuntimeException("Calling startActivity() from outside of an Activity context requires the FLAG_ACTIVITY_NEW_TASK flag.");
            base.StartActivity(intent);
        }

        /// <summary>
        /// The package is the one of the app whose activity runs first (its assembly name, lower case).
        /// </summary>
        internal static void OnActivityCreating(Activity activity)
        {
            if (Instance._packageName == null)
                Instance._packageName = activity.GetType().Assembly.GetName().Name.ToLowerInvariant();
        }
    }

    public class Activity : Context
    {
        public Activity()
        {
            Window = new Window();
        }

        public Intent Intent { get; set; }

        public Window Window { get; }

        public View CurrentFocus => Window.CurrentFocus;

        public Boolean IsFinishing { get; private set; }

        public void Finish() => IsFinishing = true;

        protected virtual void OnCreate(Bundle savedInstanceState)
        {
        }

        protected virtual void OnStart()
        {
        }

        protected virtual void OnRestart()
        {
        }

        protected virtual void OnResume()
        {
        }

        protected virtual void OnPause()
        {
        }

        protected virtual void OnStop()
        {
        }

        protected virtual void OnNewIntent(Intent intent)
        {
        }

        public virtual void OnRequestPermissionsResult(Int32 requestCode, String[] permissions, [GeneratedEnum] Permission[] grantResults)
        {
        }

        internal void PerformCreate(Bundle savedInstanceState)
        {
            Application.OnActivityCreating(this);
            OnCreate(savedInstanceState);
        }

        internal void PerformStart() => OnStart();

        internal void PerformRestart() => OnRestart();

        internal void PerformResume() => OnResume();

        internal void PerformPause() => OnPause();

        internal void PerformStop() => OnStop();


        internal void PerformNewIntent(Intent intent) => OnNewIntent(intent);
    }

    /// <summary>
    /// What the system calls on an activity, in Android's order. The phone drives its activity with these.
    /// </summary>
    public class Instrumentation
    {
        public void CallActivityOnCreate(Activity activity, Bundle savedInstanceState) => activity.PerformCreate(savedInstanceState);
        public void CallActivityOnStart(Activity activity) => activity.PerformStart();
        public void CallActivityOnRestart(Activity activity) => activity.PerformRestart();
        public void CallActivityOnResume(Activity activity) => activity.PerformResume();
        public void CallActivityOnPause(Activity activity) => activity.PerformPause();
        public void CallActivityOnStop(Activity activity) => activity.PerformStop();
        public void CallActivityOnNewIntent(Activity activity, Intent intent) => activity.PerformNewIntent(intent);

        /// <summary>
        /// Starts an activity with its launch intent: create, start, resume.
        /// </summary>
        public void Launch(Activity activity, Intent intent, Bundle savedInstanceState = null)
        {
            activity.Intent = intent;
            CallActivityOnCreate(activity, savedInstanceState);
            CallActivityOnStart(activity);
            CallActivityOnResume(activity);
        }

        /// <summary>
        /// The activity leaves the screen: pause, stop.
        /// </summary>
        public void Background(Activity activity)
        {
            CallActivityOnPause(activity);
            CallActivityOnStop(activity);
        }

        /// <summary>
        /// The activity comes back: restart, start, resume.
        /// </summary>
        public void Foreground(Activity activity)
        {
            CallActivityOnRestart(activity);
            CallActivityOnStart(activity);
            CallActivityOnResume(activity);
        }

        /// <summary>
        /// Delivers an intent to a running single-top activity: a resumed activity is paused first and resumed after.
        /// </summary>
        public void DeliverNewIntent(Activity activity, Intent intent, Boolean resumed)
        {
            if (resumed)
                CallActivityOnPause(activity);
            CallActivityOnNewIntent(activity, intent);
            if (resumed)
                CallActivityOnResume(activity);
        }
    }
}
