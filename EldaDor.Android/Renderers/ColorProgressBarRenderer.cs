/*
 * Android renderer that tints the native progress bar of a ColorProgressBar with the element's
 * BarColor. The color is applied when a new element attaches and a native control exists, and
 * again each time BarColor changes. Both the indeterminate and the progress drawables are
 * filtered, so the color shows in either display mode.
 */
using Android.Content;
using Android.Graphics;
using EldaDor.Controls;
using System.ComponentModel;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(ColorProgressBar), typeof(EldaDor.Droid.Renderers.ColorProgressBarRenderer))]
namespace EldaDor.Droid.Renderers
{
    public class ColorProgressBarRenderer : ProgressBarRenderer
    {

        public ColorProgressBarRenderer(Context context) : base(context)
        {

        }

        protected override void OnElementChanged(ElementChangedEventArgs<Xamarin.Forms.ProgressBar> eventArgs)
        {
            base.OnElementChanged(eventArgs);

            // A null NewElement means the renderer is being detached, so there is nothing to
            // color.
            if (eventArgs.NewElement == null)
                return;

            if (Control != null)
                UpdateBarColor();
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs eventArgs)
        {
            base.OnElementPropertyChanged(sender, eventArgs);

            if (eventArgs.PropertyName == ColorProgressBar.BarColorProperty.PropertyName)
                UpdateBarColor();
        }

        private void UpdateBarColor()
        {
            // Element is typed as ProgressBar, so a plain ProgressBar makes the cast yield null
            // and it is skipped.
            var formsControl = Element as ColorProgressBar;

            if (formsControl == null)
                return;

            // SrcIn keeps each drawable's shape but replaces its pixels with BarColor.
            Control.IndeterminateDrawable.SetColorFilter(formsControl.BarColor.ToAndroid(), PorterDuff.Mode.SrcIn);
            Control.ProgressDrawable.SetColorFilter(formsControl.BarColor.ToAndroid(), PorterDuff.Mode.SrcIn);
        }
    }
}
