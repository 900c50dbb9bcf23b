/*
 * Compiled XAML page whose bindings take their data from App.SensorDetailsVm.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace EldaDor.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SensorDetailsSummaryPage : ContentPage
    {
        public SensorDetailsSummaryPage()
        {
            InitializeComponent();

            // Set after InitializeComponent, so the XAML's bindings resolve against this object.
            BindingContext = App.SensorDetailsVm;
        }
    }
}
