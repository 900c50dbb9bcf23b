/*
 * Loads compiled XAML content and binds it to the sensor details view model held on App.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using EldaDor;

namespace EldaDor.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SensorDetailsSummaryLastUsageView : ContentView
    {
        public SensorDetailsSummaryLastUsageView()
        {
            InitializeComponent();
            // This is set after InitializeComponent, so the bindings declared in the loaded XAML
            // resolve against this model.
            BindingContext = App.SensorDetailsVm;
        }
    }
}
