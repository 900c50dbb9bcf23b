// Stands in for Android.Views and Android.Views.InputMethods of Mono.Android: views, window, soft keyboard.
using System;
using Android.OS;

namespace Android.Views
{
    public class View : Java.Lang.Object
    {
        internal Window AttachedWindow { get; set; }

        /// <summary>
        /// The token of the window the view is attached to; null when detached.
        /// </summary>
        public IBinder WindowToken => AttachedWindow?.Token;

        // The phone gives no view the focus.
        public void ClearFocus()
        {
        }
    }

    /// <summary>
    /// A view group the phone never fills: views are not drawn.
    /// </summary>
    public class ViewGroup : View
    {
        public Int32 ChildCount => 0;

        public View GetChildAt(Int32 index) => null;
    }

    public class Window : Java.Lang.Object
    {
        private sealed class Binder : IBinder
        {
        }

        public Window()
        {
            DecorView = new ViewGroup { AttachedWindow = this };
        }

        internal IBinder Token { get; } = new Binder();

        public ViewGroup DecorView { get; }

        public View CurrentFocus { get; }
    }
}

namespace Android.Views.InputMethods
{
    [Flags]
    public enum HideSoftInputFlags
    {
        None = 0,
        ImplicitOnly = 1,
        NotAlways = 2
    }

    public class InputMethodManager : Java.Lang.Object
    {
        internal static InputMethodManager Current { get; } = new InputMethodManager();

        /// <summary>
        /// Hides the keyboard of the window the token belongs to; the phone shows no keyboard.
        /// </summary>
        public Boolean HideSoftInputFromWindow(IBinder windowToken, HideSoftInputFlags flags) => false;
    }
}
