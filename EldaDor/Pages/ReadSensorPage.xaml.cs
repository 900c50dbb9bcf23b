/*
 * Builds a ReadSensorViewModel around the app's INfcService, makes it the page's binding context
 * and tells it when the page appears. The back button is blocked while a BLE scan or a data read
 * is active.
 */
using System;
using Language;
using Logging;
using EldaDor.Interfaces;
using EldaDor.ViewModels.Pages;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace EldaDor.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ReadSensorPage : ContentPage
    {
        private readonly ReadSensorViewModel _readSensorVm;

        public ReadSensorPage()
        {
            this.LogInfo("ReadSensorPage()");

            // A failing InitializeComponent is logged but not rethrown, so the page still gets its
            // view model.
            try
            {
                InitializeComponent();
            }
            catch (Exception ex)
            {
                this.LogError(ex);
            }

            var nfcService = App.GetService<INfcService>();

            BindingContext = _readSensorVm = new ReadSensorViewModel(nfcService);
        }

        protected override bool OnBackButtonPressed()
        {
            // Returning true consumes the back press, so the base handler runs only when neither
            // operation is active.
            return _readSensorVm.IsBleScanActive ||
                   App.GetService<ScanBleViewModel>().IsReadDataActive ||
                   base.OnBackButtonPressed();
        }

        protected override void OnAppearing()
        {
            this.LogInfo("OnAppearing()");
            base.OnAppearing();
            _readSensorVm.OnPageAppearing();
        }

        protected override void OnDisappearing()
        {
            this.LogInfo("OnDisappearing()");
            base.OnDisappearing();
        }
    }
}
