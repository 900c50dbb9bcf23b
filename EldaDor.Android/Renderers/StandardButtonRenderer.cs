/*
 * Renders every Xamarin.Forms Button with white text, setting the colour on the native control and
 * on the Forms element.
 */
using EldaDor.Droid.Renderers;
using Xamarin.Forms.Platform.Android;

[assembly: Xamarin.Forms.ExportRenderer(typeof(Xamarin.Forms.Button), typeof(StandardButtonRenderer))]
namespace EldaDor.Droid.Renderers
{
    public class StandardButtonRenderer : Xamarin.Forms.Platform.Android.ButtonRenderer
    {
        public StandardButtonRenderer(Android.Content.Context context) : base(context)
        {
        }

        protected override void OnElementChanged(Xamarin.Forms.Platform.Android.ElementChangedEventArgs<Xamarin.Forms.Button> e)
        {
            base.OnElementChanged(e);

            // Control can be null, for example before the native button exists; ?. skips it then.
            Control?.SetTextColor(Xamarin.Forms.Color.White.ToAndroid());

            // Writing the Forms property keeps the element's TextColor in step with the native
            // colour set above.
            if (e?.NewElement != null)
                e.NewElement.TextColor = Xamarin.Forms.Color.White;
        }
    }
}
