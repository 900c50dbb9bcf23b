// Stands in for ExportRenderer and the renderer base classes of Xamarin.Forms.Platform.Android; never drawn, so
// no renderer gets an element or a native control.
using System;
using System.ComponentModel;
using Android.Content;
using Android.Views;
using AColor = Android.Graphics.Color;

namespace Xamarin.Forms
{
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class ExportRendererAttribute : HandlerAttribute
    {
        public ExportRendererAttribute(Type handler, Type target) : base(handler, target)
        {
        }
    }
}

namespace Xamarin.Forms.Platform.Android
{
    /// <summary>
    /// No constructor takes the elements here, so both stay null; the Xamarin.Forms class receives
    /// the old and new element through its constructor.
    /// </summary>
    public class ElementChangedEventArgs<TElement> : EventArgs where TElement : Element
    {
        public TElement OldElement { get; }

        public TElement NewElement { get; }
    }

    public static class ColorExtensions
    {
        public static AColor ToAndroid(this Color self)
        {
            return new AColor(ToByte(self.R), ToByte(self.G), ToByte(self.B), ToByte(self.A));
        }

        private static Int32 ToByte(Double component) => (Int32)Math.Round(255 * Math.Max(0, Math.Min(1, component)));
    }

    public abstract class VisualElementRenderer<TElement> : ViewGroup where TElement : VisualElement
    {
        /// <summary>
        /// The context is ignored here, while in Xamarin.Forms it is handed to the Android view
        /// that the renderer is.
        /// </summary>
        protected VisualElementRenderer(Context context)
        {
        }

        public TElement Element { get; }

        protected virtual void OnElementChanged(ElementChangedEventArgs<TElement> e)
        {
        }

        protected virtual void OnElementPropertyChanged(Object sender, PropertyChangedEventArgs e)
        {
        }
    }

    public abstract class ViewRenderer<TView, TNativeView> : VisualElementRenderer<TView> where TView : View where TNativeView : global::Android.Views.View
    {
        protected ViewRenderer(Context context) : base(context)
        {
        }

        public TNativeView Control { get; }
    }

    public class ProgressBarRenderer : ViewRenderer<ProgressBar, global::Android.Widget.ProgressBar>
    {
        public ProgressBarRenderer(Context context) : base(context)
        {
        }
    }

    public class ButtonRenderer : ViewRenderer<Button, global::Android.Widget.Button>
    {
        public ButtonRenderer(Context context) : base(context)
        {
        }
    }
}

namespace Xamarin.Forms.Platform.Android.AppCompat
{
    public class TabbedPageRenderer : VisualElementRenderer<TabbedPage>
    {
        public TabbedPageRenderer(Context context) : base(context)
        {
        }
    }
}
