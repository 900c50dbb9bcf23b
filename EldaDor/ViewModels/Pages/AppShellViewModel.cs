/*
 * Shell-level view model that supplies the title, headers and flyout icon, and raises change
 * notifications for menu-item visibility and flyout behavior. Its constructor registers the push
 * routes that place detail pages under the ReadSensor, About, History and WriteSensor routes. The
 * navigation helpers build query-string routes for the sensor details and delivery-condition
 * pages, first unwinding a details page that is already shown, and can return to the History root.
 * Navigation errors are logged, not rethrown.
 */
using System;
using System.Threading.Tasks;
using DataModel;
using EldaDor.Pages.Modeless;
using EldaDor.ViewModels.Items;
using Language;
using Logging;
using Xamarin.Forms;
// ReSharper disable UnusedMember.Global
// IMPORTANT: Namespace is used in AppShell.xaml just for naming clearly XAML Namespace prefix "modeless"!
using Route = EldaDor.Pages.Modeless;

namespace EldaDor.ViewModels.Pages
{
    public class AppShellViewModel : CommunityToolkit.Mvvm.ComponentModel.ObservableRecipient
    {
        public AppShellViewModel()
        {
            this.LogInfo($"{nameof(AppShellViewModel)}()");

            // General
            Title = AppGlobals.SensorName;
            // Loaded from a bundled image file; the title and both headers are read once here from
            // AppGlobals and never change afterwards, since these properties have no setters.
            FlyoutIcon = ImageSource.FromFile("HamburgerMenu.png");
            MainHeader = AppGlobals.SensorName;
            SubHeader = AppGlobals.SensorDescription;

            // Developer tools invisible
            _menuDeveloperToolsIsVisible = false;

            // Register additional Routes for Shell (Push in stack)
            Routing.RegisterRoute($"{nameof(AppShellRouting.ReadSensor)}/{nameof(AppShellRouting.SensorDetailsDeliveryCondition)}", typeof(SensorDeliveryCondition));
            // SensorDetailsPage is registered under both ReadSensor and History, so a relative
            // SensorDetails push, as HistoryViewModel does, resolves under whichever of these
            // routes is current.
            Routing.RegisterRoute($"{nameof(AppShellRouting.ReadSensor)}/{nameof(AppShellRouting.SensorDetails)}", typeof(SensorDetailsPage));
            Routing.RegisterRoute($"{nameof(AppShellRouting.About)}/{nameof(AppShellRouting.ReadMeOssPage)}", typeof(ReadMeOssPage));
            Routing.RegisterRoute($"{nameof(AppShellRouting.History)}/{nameof(AppShellRouting.SensorDetails)}", typeof(SensorDetailsPage));
            // Unlike the other routes this one is a literal string, so renaming the route members
            // or pages does not update it.
            Routing.RegisterRoute("WriteSensor/WriteSensorDetailsPage", typeof(WriteSensorDetailsPage));
        }

        public string Title { get; }
        public ImageSource FlyoutIcon { get; }
        public string MainHeader { get; }
        public string SubHeader { get; }

        /// <summary>
        /// Each menu flag goes through SetProperty, which raises PropertyChanged only when the
        /// value actually changes; the stop-sensor and live-view items start hidden.
        /// </summary>
        private bool _menuStopSensorIsVisible = false;
        public bool MenuStopSensorIsVisible
        {
            set => SetProperty(ref _menuStopSensorIsVisible, value);
            get => _menuStopSensorIsVisible;
        }
        private bool _menuLiveViewIsVisible = false;
        public bool MenuLiveViewIsVisible
        {
            set => SetProperty(ref _menuLiveViewIsVisible, value);
            get => _menuLiveViewIsVisible;
        }
        private bool _menuDeveloperToolsIsVisible;
        public bool MenuDeveloperToolsIsVisible
        {
            set => SetProperty(ref _menuDeveloperToolsIsVisible, value);
            get => _menuDeveloperToolsIsVisible;
        }
        private FlyoutBehavior _flyoutBehavior;
        public FlyoutBehavior FlyoutBehavior
        {
            set => SetProperty(ref _flyoutBehavior, value);
            get => _flyoutBehavior;
        }

        /// <summary>
        /// Open History list
        /// </summary>
        internal async void OpenHistoryList()
        {
            // The method is async void, so failures must be caught here; otherwise they would
            // surface on the synchronization context instead of reaching a caller.
            try
            {
                // IMPORTANT: Hide details page and reindex history list in data model by "Shipment" ASAP!
                if (Shell.Current.CurrentState?.Location != null)
                {
                    // The absolute //History route makes the History tab current at its root,
                    // which drops a pushed details page; nothing happens while the shell has no
                    // current location yet.
                    await Shell.Current.GoToAsync($"//{nameof(AppShellRouting.History)}");
                }
            }
            catch (Exception exception)
            {
                this.LogError(exception);
            }
        }

        /// <summary>
        /// Open SensorDetailsPage should use a new record data model
        /// </summary>
        public async void OpenSensorDetailsPage(SensorType sensorType, string guidD, string enteredPin, bool withCloudConnection, bool isUploaded, string geoLocationText)
        {
            // Builds an absolute ///ReadSensor/SensorDetails route with escaped values and
            // IsNewData fixed to true; bools render as True or False, e.g.
            // withCloudConnection=false gives WithCloudConnection=False. guidD and enteredPin must
            // not be null, since EscapeDataString throws on null and this method has no try of its
            // own.
            await OpenSensorDetailsPage(
                $"///{nameof(AppShellRouting.ReadSensor)}/" +
                $"{nameof(AppShellRouting.SensorDetails)}?" +
                $"{nameof(SensorDetailsRouting.SensorType)}={Uri.EscapeDataString(sensorType.ToString())}&" +
                $"{nameof(SensorDetailsRouting.GuidD)}={Uri.EscapeDataString(guidD)}&" +
                $"{nameof(SensorDetailsRouting.EnteredPin)}={Uri.EscapeDataString(enteredPin)}&" +
                $"{nameof(SensorDetailsRouting.IsNewData)}={Uri.EscapeDataString("true")}&" +
                $"{nameof(SensorDetailsRouting.WithCloudConnection)}={Uri.EscapeDataString(withCloudConnection.ToString())}&" +
                $"{nameof(SensorDetailsRouting.IsUploaded)}={Uri.EscapeDataString(isUploaded.ToString())}&" +
                $"{nameof(SensorDetailsRouting.GeoLocationText)}={Uri.EscapeDataString(Strings.LocationSearching)}");
        }

        /// <summary>
        /// Open SensorDeliveryCondition should use a new record data model
        /// </summary>
        public async void OpenSensorDetailsPage(string sensorId, string batteryCapacity)
        {
            // Despite the shared name, this overload targets
            // ReadSensor/SensorDetailsDeliveryCondition, which the constructor maps to
            // SensorDeliveryCondition, passing only SensorId and BatteryCapacity; both must be
            // non-null.
            await OpenSensorDetailsPage(
                $"///{nameof(AppShellRouting.ReadSensor)}/" +
                $"{nameof(AppShellRouting.SensorDetailsDeliveryCondition)}?" +
                $"{nameof(SensorDeliveryConditionRouting.SensorId)}={Uri.EscapeDataString(sensorId)}&" +
                $"{nameof(SensorDeliveryConditionRouting.BatteryCapacity)}={Uri.EscapeDataString(batteryCapacity)}");
        }

        /// <summary>
        /// Open SensorDetailsPage should use a new record data model
        /// </summary>
        private async Task OpenSensorDetailsPage(ShellNavigationState shellNavigationState)
        {
            // The string routes of both public overloads reach this parameter through
            // ShellNavigationState's implicit conversion from string.
            try
            {
                // IMPORTANT: Hide details page and reindex history list in data model by "Shipment" ASAP!
                var currentStateLocation = Shell.Current.CurrentState?.Location;
                if (currentStateLocation != null)
                {
                    // The location is captured once, so both checks test the state before any pop;
                    // e.g. at //ReadSensor/SensorDetails the '..' steps back to ReadSensor before
                    // the new details page is pushed, so details pages do not pile up.
                    if (currentStateLocation.OriginalString.EndsWith("/" + nameof(AppShellRouting.SensorDetails)))
                    {
                        await Shell.Current.GoToAsync("..");
                    }
                    if (currentStateLocation.OriginalString.Equals($"//{nameof(AppShellRouting.History)}"))
                    {
                        await Shell.Current.GoToAsync($"//{nameof(AppShellRouting.History)}");
                    }
                }

                // Show the details view for [latest] entry
                await Shell.Current.GoToAsync(shellNavigationState);
            }
            catch (Exception exception)
            {
                // Errors from any of these navigations are only logged, so the public async void
                // callers get no signal of failure.
                this.LogError(exception);
            }
        }
    }
}
