// Stands in for Android.Widget of Mono.Android: the widgets EldaDor.Android's renderers touch, and Toast.
using System;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Views;

namespace Android.Widget
{
    public enum ToastLength
    {
        Short = 0,
        Long = 1
    }

    public class Toast : Java.Lang.Object
    {
        /// <summary>
        /// Raised when a toast is shown: the phone prints it.
        /// </summary>
        public static event EventHandler<Toast> Shown;

        private Toast(String text, ToastLength duration)
        {
            Text = text;
            Duration = duration;
        }

        public String Text { get; }

        public ToastLength Duration { get; }

        /// <summary>
        /// The context is ignored in this stub.
        /// </summary>
        public static Toast MakeText(Context context, String text, ToastLength duration) => new Toast(text, duration);

        public void Show() => Shown?.Invoke(this, this);
    }

    public class FrameLayout : ViewGroup
    {
    }

    public class LinearLayout : ViewGroup
    {
    }

    public class RelativeLayout : ViewGroup
    {
    }

    public class TextView : View
    {
        public Single TextSize { get; set; } = 14;

        /// <summary>
        /// SetTextColor does nothing in this stub, whereas Android's TextView changes the color of
        /// its text.
        /// </summary>
        public void SetTextColor(Color color)
        {
        }
    }

    public class Button : TextView
    {
    }

    public class ProgressBar : View
    {
        public Drawable IndeterminateDrawable { get; set; } = new Drawable();

        public Drawable ProgressDrawable { get; set; } = new Drawable();
    }
}
