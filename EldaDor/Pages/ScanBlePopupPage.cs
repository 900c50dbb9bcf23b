/*
 * A popup binds to the app-wide scan view model, registers itself as that model's page and clears
 * the model's device list each time it is built. It then hands list taps to the model's tap
 * command. The model can call OnClose to raise PopupPageClose for subscribers.
 */
using EldaDor.ViewModels.Pages;
using Plugin.BLE.Abstractions.Contracts;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace EldaDor.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ScanBlePopupPage : PopupPage
    {
        public event PopupPageCloseDelegate PopupPageClose;
        public ScanBlePopupPage()
        {
            InitializeComponent();
            // Background taps do not dismiss the popup.
            this.CloseWhenBackgroundIsClicked = false;

            ScanBleViewModel vm;
            this.BindingContext = vm = App.ScanBleVm;
            vm.Page = this;
            // The view model is shared, so devices from an earlier popup would otherwise still be
            // listed.
            vm.BleDeviceVms.Clear();
        }

        internal void OnClose()
        {
            this.PopupPageClose?.Invoke();
        }

        void HandleItemTapped(object sender, ItemTappedEventArgs eventArgs)
        {
            try
            {
                if (eventArgs.Item == null) return;
                var vm = this.BindingContext as ScanBleViewModel;
                if (vm == null) return;
                var cmd = vm.BleItemTappedCommand;
                // The tapped item is both the CanExecute check argument and the Execute argument.
                if (cmd != null && cmd.CanExecute(eventArgs.Item))
                {
                    cmd.Execute(eventArgs.Item);
                }
            }
            catch (Exception) { }
        }

        public delegate void PopupPageCloseDelegate();
    }
}
