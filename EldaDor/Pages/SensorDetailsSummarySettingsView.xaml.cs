/*
 * Compiled XAML view whose controls bind to the app-wide sensor details view model.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace EldaDor.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SensorDetailsSummarySettingsView : ContentView
    {
        public SensorDetailsSummarySettingsView()
        {
			InitializeComponent();

			// Binding the shared App instance, not a new one, keeps this view in sync with others.
			BindingContext = App.SensorDetailsVm;
        }
    }
}
