using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using EldaDor.ViewModels.Pages;
using EldaDor.Interfaces;
using Language;

using Logging;

namespace EldaDor.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class StopSensorPage : ContentPage
    {
        #region Constants

        #endregion

        #region Attributes

        /// <summary>
        /// View model built in the constructor and also set as the binding context, so the XAML
        /// bindings, lifecycle calls and back-button check all use this one instance.
        /// </summary>
        private readonly StopSensorViewModel _stopSensorVm;

        #endregion


        #region Constructors

        public StopSensorPage()
        {
            this.LogInfo();

            // Initialize components
            try
            {
                InitializeComponent();
            }
            catch (Exception ex)
            {
                // A failure in InitializeComponent is only logged, so construction goes on and the
                // view model is still created and bound.
                this.LogError(ex);
            }

            // The NFC service comes from the app's service lookup and is handed to the view model.
            var nfcService = App.GetService<INfcService>();
            BindingContext = _stopSensorVm = new StopSensorViewModel(nfcService);
        }

        #endregion

        #region Methods

        /// <summary>
        /// While the stop-sensor action is active, returning true consumes the back press and keeps
        /// the page open; otherwise the default back handling runs.
        /// </summary>
        protected override bool OnBackButtonPressed() =>
            _stopSensorVm.IsStopSensorActive || base.OnBackButtonPressed();

        #endregion

        #region EventHandlers

        protected override void OnAppearing()
        {
            this.LogInfo("OnAppearing()");

            base.OnAppearing();
            _stopSensorVm.OnPageAppearing();
        }

        protected override void OnDisappearing()
        {
            this.LogInfo("OnDisappearing()");

            // The view model is notified before the base call, the reverse of the appearing order.
            _stopSensorVm.OnPageDisappearing();
            base.OnDisappearing();
        }

        #endregion
    }
}
