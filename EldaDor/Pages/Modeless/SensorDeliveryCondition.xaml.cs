using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.AndroidSpecific;

using EldaDor.ViewModels.Pages;
using Logging;
using Plugin.BLE.Abstractions.EventArgs;
using System.Linq;
using Xamarin.Essentials;

namespace EldaDor.Pages.Modeless
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [QueryProperty(nameof(SensorId), nameof(SensorId))]
    [QueryProperty(nameof(BatteryCapacity), nameof(BatteryCapacity))]
    public partial class SensorDeliveryCondition : BottomTabbedPage
    {
        #region Private variables
        private readonly SensorDetailDeliveryConditionViewModel _viewModel;
        #endregion
        #region Constructor
        public SensorDeliveryCondition()
        {
            this.LogInfo();
            // A layout failure is only logged, and construction continues.
            try
            {
                InitializeComponent();

				On<Android>().SetToolbarPlacement(ToolbarPlacement.Bottom);
            }
            catch(Exception ex)
            {
                this.LogError(ex);
            }


            // Assigned after the try block so the view model exists even if InitializeComponent
            // throws. The SensorId and BatteryCapacity setters write to it, so it must be set
            // before Shell applies the query values.
            BindingContext = _viewModel = new SensorDetailDeliveryConditionViewModel();
        }
        #endregion

        #region Public methods
        #endregion
        #region Public properties
        /// <summary>
        /// Sensor ID that is passed when navigate to this page.
        /// </summary>
        public string SensorId { 
            set
            {
                // Shell query values arrive URI-escaped, so "%20" becomes a space here. A null
                // value makes UnescapeDataString throw.
                _viewModel.SensorId = System.Uri.UnescapeDataString(value);
            }
        }
        /// <summary>
        /// Battery Capacity of the sensor that is passed when navigate to this page.
        /// </summary>
        public string BatteryCapacity
        {
            set
            {
                _viewModel.BatteryCapacity = System.Uri.UnescapeDataString(value);
            }
        }
        #endregion
        #region protected methods
        #endregion

        #region Protected properties

        #endregion

        #region Event handlers
        #region Overridden methods from parents
        protected override void OnAppearing() {
            this.LogInfo();
            // Change side menu to be unable to display for making the user to do action in the current page.
            App.GetService<AppShellViewModel>().FlyoutBehavior = FlyoutBehavior.Disabled;
            base.OnAppearing();
        }
        /// <summary>
        /// Undoes the Disabled set in OnAppearing, so leaving the page restores the side menu.
        /// </summary>
        protected override void OnDisappearing() {
            this.LogInfo();
            // Make the side menu available again.
            App.GetService<AppShellViewModel>().FlyoutBehavior = FlyoutBehavior.Flyout;
            base.OnDisappearing();
        }
        #endregion
        #endregion
    }
}
