using System;
using Rg.Plugins.Popup.Pages;
using EldaDor.ViewModels.Pages;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Logging;
using EldaDor.ViewModels.Items;

namespace EldaDor.Pages.Popup
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ScanBlePopupPage : PopupPage
    {
        /// <summary>
        /// Resolved from the app service container in the constructor, then used both as the page's
        /// BindingContext and as the target for item-tap commands.
        /// </summary>
        private readonly ScanBleViewModel _scanBleVm;

        public delegate void PopupPageCloseDelegate();

        /// <summary>
        /// Raised only through OnClose; the null-conditional call there means raising it with no
        /// subscribers does nothing.
        /// </summary>
        public event PopupPageCloseDelegate PopupPageClose;

        public ScanBlePopupPage()
        {
            try
            {
                // If XAML loading fails, the error is logged and the constructor still goes on to
                // bind the view model.
                InitializeComponent();
            }
            catch (Exception e)
            {
                this.LogError(e);
            }

            //  Do not close the page when the background is clicked.
            CloseWhenBackgroundIsClicked = false;

            //  Set vm
            BindingContext = _scanBleVm = App.GetService<ScanBleViewModel>();
            _scanBleVm.Page = this;

            // Empties the device list each time the page is built, even if the container returns a
            // view model that still holds devices.
            _scanBleVm.ClearBleDevices();
        }

        internal void OnClose()
        {
            // Only notifies subscribers; nothing here closes the popup itself.
            PopupPageClose?.Invoke();
        }

        private void HandleItemTapped(object sender, ItemTappedEventArgs eventArgs)
        {
            try
            {
                if (eventArgs.Item is null)
                {
                    return;
                }

                var command = _scanBleVm.BleItemTappedCommand;
                // Comparing with true treats a missing command the same as one that refuses the
                // item, so the tap is ignored.
                if (command?.CanExecute(eventArgs.Item) == true)
                {
                    command.Execute(eventArgs.Item);
                }
            }
            catch (Exception e)
            {
                // Errors thrown by the command are logged here and do not propagate back to the
                // list view's tap event.
                this.LogError(e);
            }
        }
    }
}
