using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using EldaDor.ViewModels.Pages;

namespace EldaDor.Pages
{
    /// <summary>
    /// The rotational speed events as rows of <see cref="ViewModels.Items.RotationalSpeedEventViewModel"/>,
    /// as the shock events page lists its rows.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SensorDetailsRotationalSpeedEventsPage : ContentPage
    {
        private readonly SensorDetailsViewModel _sensorDetailsVm;

        public SensorDetailsRotationalSpeedEventsPage()
        {
            InitializeComponent();
            BindingContext = _sensorDetailsVm = App.SensorDetailsVm;
        }

        protected override bool OnBackButtonPressed()
        {
            _sensorDetailsVm.ShowDetailsSummaryExecute();
            return true;
        }
    }
}
