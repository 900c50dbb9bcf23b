using EldaDor.ViewModels.Pages;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using static EldaDor.ViewModels.Pages.EventViewModel;

namespace EldaDor.Pages.Modeless
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SensorDetailsSummaryPage : ContentPage
    {
        public SensorDetailsSummaryPage()
        {
            InitializeComponent();
        }

        private DataTemplate CreateEventIconTemplate()
        {
            // The factory runs once per item, so each event type gets its own button, frame and
            // label.
            return new DataTemplate(() =>
            {
                var layout = new StackLayout
                {
                    Orientation = StackOrientation.Vertical
                };

                var imageButton = new ImageButton
                {
                    Style = FindStyle("ImageButtonStyle"),
                    HeightRequest = 80d,
                    WidthRequest = 80d
                };
                // The bindings use the item's property names, so every item bound to this template
                // needs these members.
                imageButton.SetBinding(ImageButton.SourceProperty, nameof(EventIconItem.ButtonFileImageSource));
                imageButton.SetBinding(ImageButton.CommandProperty, nameof(EventIconItem.ShowEventsCommand));

                var frame = new Frame
                {
                    Style = FindStyle("ImageButtonFrameStyle"),
                    Margin = new Thickness(-2d),
                    Content = imageButton
                };
                layout.Children.Add(frame);

                var countLabel = new Label
                {
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalOptions = LayoutOptions.Center,
                    Margin = new Thickness(0d),
                    HorizontalTextAlignment = TextAlignment.Center
                };
                countLabel.SetBinding(Label.TextProperty, nameof(EventIconItem.LogEventsCount));
                layout.Children.Add(countLabel);

                return layout;
            });
        }

        private Style FindStyle(string key)
        {
            // Page resources are searched first, so a page-level style overrides an
            // application-wide one with the same key.
            if (Resources != null && Resources.TryGetValue(key, out object value))
            {
                return value as Style;
            }
            if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(key, out value))
            {
                return value as Style;
            }
            // A key found nowhere, or bound to something that is not a Style, yields null, which
            // leaves the view with its default look.
            return null;
        }
    }
}
