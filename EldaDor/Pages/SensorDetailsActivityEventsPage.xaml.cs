/*
 * Page bound to the shared App.SensorDetailsVm view model, which redirects the hardware back
 * button to that view model's summary command.
 */
using EldaDor.ViewModels.Pages;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace EldaDor.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SensorDetailsActivityEventsPage : ContentPage
    {
        private readonly SensorDetailsViewModel _sensorDetailsVm;
        public SensorDetailsActivityEventsPage()
        {
            InitializeComponent();

            // The field and BindingContext hold the same shared instance.
            BindingContext = _sensorDetailsVm = App.SensorDetailsVm;
        }

        protected override bool OnBackButtonPressed()
        {
            _sensorDetailsVm.ShowDetailsSummaryExecute();
            // Returning true marks the press handled, so Xamarin.Forms skips its default back
            // navigation.
            return true;
        }
    }
}
