/*
 * Binds the page to the sensor details view model held on App, and replaces the default
 * back-button behaviour with that view model's summary command.
 */
using EldaDor.ViewModels.Pages;
using Xamarin.Forms.Xaml;

namespace EldaDor.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SensorDetailsEnvironmentalConditionPage
    {
        private readonly SensorDetailsViewModel _sensorDetailsVm;

        public SensorDetailsEnvironmentalConditionPage()
        {
            InitializeComponent();

            BindingContext = _sensorDetailsVm = App.SensorDetailsVm;
        }

        protected override bool OnBackButtonPressed()
        {
            _sensorDetailsVm.ShowDetailsSummaryExecute();

            // Returning true marks the back press as handled, so the default back navigation does
            // not run.
            return true;
        }
    }
}
