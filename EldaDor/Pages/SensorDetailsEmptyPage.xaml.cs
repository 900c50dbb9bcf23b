/*
 * Shows a sensor's ID and battery capacity text on a compiled XAML page whose bindings read the
 * view model held statically on App.
 */
using EldaDor.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace EldaDor.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SensorDetailsEmptyPage : ContentPage
    {
        #region Constructors

        public SensorDetailsEmptyPage(string sensorId, string batteryCapacity)
        {
            InitializeComponent();
            BindingContext = App.SensorDetailsVm;

            // Must follow InitializeComponent, which creates the named SensorId and
            // BatteryCapacity elements.
            SensorId.Text = sensorId;
            BatteryCapacity.Text = batteryCapacity;
        }

        #endregion

        #region Methods
        #endregion
    }
}
