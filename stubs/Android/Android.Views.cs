// Stands in for Android.Views and Android.Views.InputMethods of Mono.Android: views, window, soft keyboard.
using System;
using System.Collections.Generic;
using Android.OS;

namespace Android.Views
{
    public class View : Java.Lang.Object
    {
        internal Window AttachedWindow { get; set; }

        public ViewGroup Parent { get; internal set; }

        /// <summary>
        /// The token of the window the view is attached to; null when detached.
        /// </summary>
        public IBinder WindowToken => (AttachedWindow ?? Parent?.WindowWithin)?.Token;

        public Boolean RequestFocus()
        {
            Window window = AttachedWindow ?? Parent?.WindowWithin;
            if (window == null)
                return false;
            window.CurrentFocus = this;
            return true;
        }

        public void ClearFocus()
        {
            Window window = AttachedWindow ?? Parent?.WindowWithin;
            if (window != null && (window.CurrentFocus == this || this is ViewGroup group && group.Contains(window.CurrentFocus)))
                window.CurrentFocus = null;
        }
    }

    public class ViewGroup : View
    {
        private readonly List<View> _children = new List<View>();

        public Int32 ChildCount => _children.Count;

        internal Window WindowWithin => AttachedWindow ?? Parent?.WindowWithin;

        public View GetChildAt(Int32 index) => index >= 0 && index < _children.Count ? _children[index] : null;

        public void AddView(View child)
        {
            _children.Add(child);
            child.Parent = this;
        }

        public void RemoveView(View child)
        {
            if (_children.Remove(child))
                child.Parent = null;
        }

        internal Boolean Contains(View view)
        {
            for (View v = view; v != null; v = v.Parent)
            {
                if (v == this)
                    return true;
            }
            return false;
        }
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

        public View CurrentFocus { get; internal set; }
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
        /// Whether the soft keyboard is on the screen (the phone shows it while a field is typed in).
        /// </summary>
        public Boolean IsSoftInputShown { get; set; }

        /// <summary>
        /// Hides the keyboard of the window the token belongs to; a null token changes nothing.
        /// </summary>
        public Boolean HideSoftInputFromWindow(IBinder windowToken, HideSoftInputFlags flags)
        {
            if (windowToken == null || !IsSoftInputShown)
                return false;
            IsSoftInputShown = false;
            return true;
        }
    }
}
