using EldaDor.ViewModels.Pages;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace EldaDor.Pages.Modeless
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SensorDetailsSummaryPage : ContentPage
    {
        /// <summary>
        /// Builds one summary row; a fresh tree is needed per item, and children bind to
        /// SummaryItem.Key and Value through the inherited binding context.
        /// </summary>
        private object LoadSummaryItemTemplate()
        {
            // The one-pixel bottom padding lets the grid's divider colour show as a line under the
            // row.
            var rowGrid = new Grid
            {
                Padding = new Thickness(0d, 0d, 0d, 1d),
                BackgroundColor = (Color)FindStaticResource("DividerColor")
            };
            rowGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            rowGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

            var keyBackground = new StackLayout
            {
                Style = (Style)FindStaticResource("ResultKeyStackLayoutStyle")
            };
            Grid.SetColumn(keyBackground, 0);
            // Spans both columns so the key background is drawn behind the whole row, under the
            // labels added after it.
            Grid.SetColumnSpan(keyBackground, 2);
            rowGrid.Children.Add(keyBackground);

            var keyLabel = new Label
            {
                Style = (Style)FindStaticResource("ResultKeyLabelStyle")
            };
            Grid.SetColumn(keyLabel, 0);
            keyLabel.SetBinding(Label.TextProperty, nameof(SummaryItem.Key));
            rowGrid.Children.Add(keyLabel);

            var valueLabel = new Label
            {
                Style = (Style)FindStaticResource("ResultValueLabelStyle")
            };
            Grid.SetColumn(valueLabel, 1);
            valueLabel.SetBinding(Label.TextProperty, nameof(SummaryItem.Value));
            rowGrid.Children.Add(valueLabel);

            return rowGrid;
        }

        /// <summary>
        /// Page resources take precedence; otherwise the application dictionary's indexer is used,
        /// which throws on a missing key.
        /// </summary>
        private object FindStaticResource(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
            {
                return value;
            }
            return Application.Current.Resources[key];
        }
    }
}
