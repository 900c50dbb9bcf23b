/*
 * Page bound to the view model shared through App.SensorDetailsVm; the hardware back button shows
 * that view model's details summary instead of leaving.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using EldaDor.ViewModels.Pages;

namespace EldaDor.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SensorDetailsShockEventsPage : ContentPage
    {
        private readonly SensorDetailsViewModel _sensorDetailsVm;

        public SensorDetailsShockEventsPage()
        {
            InitializeComponent();
            BindingContext = _sensorDetailsVm = App.SensorDetailsVm;
        }

        protected override bool OnBackButtonPressed()
        {
            _sensorDetailsVm.ShowDetailsSummaryExecute();
            // Returning true marks the press as handled, so the page is not popped.
            return true;
        }
    }
}
