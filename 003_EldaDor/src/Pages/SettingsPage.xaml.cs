using System;
using EldaDor.Interfaces;
using EldaDor.ViewModels.Pages;
using Logging;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace EldaDor.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SettingsPage : ContentPage
    {
        private readonly SettingsViewModel _settingsVm;
        public SettingsPage()
        {
            this.LogInfo("SettingsPage()");
            // A XAML load failure is logged rather than thrown, so the view model below is still
            // created and bound.
            try
            {
                InitializeComponent();
            }
            catch (Exception ex)
            {
                this.LogError(ex);
            }

            INfcService nfcService = App.GetService<INfcService>();
            IGeoLocationService geoLocationService = App.GetService<IGeoLocationService>();
            BindingContext = _settingsVm = new SettingsViewModel(nfcService, geoLocationService);
        }

        /// <summary>
        /// Returning true consumes the hardware back press, so while an address is being edited the
        /// page stays open; otherwise the base handling decides whether to navigate back.
        /// </summary>
        protected override bool OnBackButtonPressed() => _settingsVm.IsEditAddressActive || base.OnBackButtonPressed();
        protected override void OnAppearing()
        {
            this.LogInfo("OnAppearing()");

            base.OnAppearing();
            _settingsVm.OnPageAppearing();
        }

        protected override void OnDisappearing()
        {
            this.LogInfo("OnDisappearing()");

            // The view model is notified before the base teardown, mirroring OnAppearing where it
            // runs after the base call.
            _settingsVm.OnPageDisappearing();
            base.OnDisappearing();
        }
    }
}
