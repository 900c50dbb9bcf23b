/*
 * Shows the details of one sensor record as a bottom-tabbed Shell page, taking its inputs from
 * URL-escaped query parameters that are stored in fields. OnAppearing subscribes to view-model and
 * history events, loads the record through SensorDetailsViewModel.GetSensorData, adds the toolbar
 * items and then builds the summary tab and any event tabs on background threads, adding them to
 * Children on the main thread. OnDisappearing undoes the subscriptions, restores the flyout and
 * clears tabs and toolbar items, so each appearance starts from an empty page. Later view-model
 * changes can append event tabs or enable factory reset.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.Threading.Tasks;
using DataModel;
using EldaDor.Interfaces;
using EldaDor.ViewModels.Pages;
using Language;
using Logging;
using Microsoft.Extensions.DependencyInjection;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration.AndroidSpecific;
using Xamarin.Forms.Xaml;
using TabbedPage = Xamarin.Forms.PlatformConfiguration.AndroidSpecific.TabbedPage;

namespace EldaDor.Pages.Modeless
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [QueryProperty(nameof(GuidD), nameof(GuidD))]
    [QueryProperty(nameof(EnteredPin), nameof(EnteredPin))]
    [QueryProperty(nameof(SensorType), nameof(SensorType))]
    [QueryProperty(nameof(IsNewData), nameof(IsNewData))]
    [QueryProperty(nameof(WithCloudConnection), nameof(WithCloudConnection))]
    [QueryProperty(nameof(IsUploaded), nameof(IsUploaded))]
    [QueryProperty(nameof(GeoLocationText), nameof(GeoLocationText))]
    public partial class SensorDetailsPage : BottomTabbedPage
    {
        private string _guidD;

        private string _enteredPin;

        private SensorType _sensorType;

        private readonly SensorDetailsViewModel _sensorDetailsVm;

        /// <summary>
        /// Defaults to true, so when no IsNewData query parameter arrives the record is handled as
        /// new data and factory reset can still be offered.
        /// </summary>
        private bool _isNewData = true;

        private bool _withCloudConnection;

        private bool _isUploaded;

        private string _geoLocationText;

        /// <summary>
        /// Supplies the stored history records and the DataChanged event that forwards later
        /// updates, such as upload results, to the view model.
        /// </summary>
        private readonly IHistoryItems _historyItems;

        public SensorDetailsPage()
        {
            this.LogInfo("SensorDetailsPage()");
            // A failure in InitializeComponent is only logged, so construction goes on and the
            // toolbar placement, view model and binding context are still set up.
            try
            {
                InitializeComponent();
            }
            catch (Exception exception)
            {
                this.LogError(exception);
            }
            On<Xamarin.Forms.PlatformConfiguration.Android>().SetToolbarPlacement(ToolbarPlacement.Bottom);
            _historyItems = App.GetService<IHistoryItems>();
            BindingContext = _sensorDetailsVm = new SensorDetailsViewModel();
            // The view model holds a reference back to this page.
            _sensorDetailsVm.Page = this;
        }

        public string GuidD
        {
            set
            {
                // Shell hands query values over escaped, so a value such as "a%20b" is stored as
                // "a b".
                _guidD = Uri.UnescapeDataString(value);
            }
        }

        public string EnteredPin
        {
            set
            {
                _enteredPin = Uri.UnescapeDataString(value);
            }
        }

        public string SensorType
        {
            set
            {
                // If the text names no SensorType member, TryParse sets sensorType to the enum's
                // default value and that default is stored.
                Enum.TryParse(Uri.UnescapeDataString(value), out DataModel.SensorType sensorType);
                _sensorType = sensorType;
            }
        }

        public string IsNewData
        {
            set
            {
                // ToLower makes the match case-insensitive: "True" or "TRUE" give true, while any
                // other text, such as "1" or "yes", gives false.
                _isNewData = Uri.UnescapeDataString(value).ToLower().Equals("true");
            }
        }

        public string WithCloudConnection
        {
            set
            {
                _withCloudConnection = Uri.UnescapeDataString(value).ToLower().Equals("true");
            }
        }

        public string IsUploaded
        {
            set
            {
                _isUploaded = Uri.UnescapeDataString(value).ToLower().Equals("true");
            }
        }

        public string GeoLocationText
        {
            set
            {
                _geoLocationText = Uri.UnescapeDataString(value);
            }
        }

        protected override bool OnBackButtonPressed()
        {
            // While the PIN editor is active the back press is consumed by returning true, so the
            // page stays open.
            if (_sensorDetailsVm.IsEditPinActive)
            {
                return true;
            }
            return base.OnBackButtonPressed();
        }

        protected override void OnDisappearing()
        {
            this.LogInfo("OnDisappearing()");
            // These removals pair with the subscriptions in OnAppearing, so a page that appears
            // again does not end up with its handlers attached twice.
            _sensorDetailsVm.PropertyChanged -= OnViewModelPropertyChanged;
            _historyItems.DataChanged -= OnDataChanged;
            // Undoes the flyout lock that OnAppearing sets while this page is shown.
            App.GetService<AppShellViewModel>().FlyoutBehavior = FlyoutBehavior.Flyout;
            base.OnDisappearing();
            // Tabs and toolbar items are rebuilt on every OnAppearing, so they are dropped here to
            // free the pages and to keep the buttons from piling up.
            Children.Clear();
            ToolbarItems.Clear();
        }

        protected override async void OnAppearing()
        {
            this.LogInfo("OnAppearing() >>>");
            // The flyout menu is disabled while this page is shown.
            App.GetService<AppShellViewModel>().FlyoutBehavior = FlyoutBehavior.Disabled;
            base.OnAppearing();
            _sensorDetailsVm.PropertyChanged += OnViewModelPropertyChanged;
            _historyItems.DataChanged += OnDataChanged;
            // An upload that ended before this page listened to DataChanged is in the stored record.
            var isUploaded = _historyItems.HistoryRecordVms.FirstOrDefault(record => record.GuidD == _guidD)?.BaseRecord.IsUploaded ?? _isUploaded;
            // Awaited before the toolbar is built, so SensorDetails, HasValidData and
            // ShowCloudUploadDone already describe the loaded record when they are read below.
            await _sensorDetailsVm.GetSensorData(_sensorType, _guidD, _enteredPin, _withCloudConnection, isUploaded, _geoLocationText);
            // Factory reset is offered only for new data that has a cloud connection and an active
            // BLE connection.
            if (_isNewData && _withCloudConnection && _sensorDetailsVm.SensorDetails.BleCommunicationIsActive)
            {
                ToolbarItems.Add(new ToolbarItem { Text = Strings.MenuFactoryReset, IconImageSource = ImageSource.FromFile("FactoryResetWhite.png"), Command = _sensorDetailsVm.FactoryResetCommand });
                // Factory reset is enabled once ShowCloudUploadDone is true: already now, or
                // later in OnViewModelPropertyChanged.
                SetToolbarItemIsEnabled(Strings.MenuFactoryReset, _sensorDetailsVm.ShowCloudUploadDone);
            }
            ToolbarItems.Add(new ToolbarItem { Text = Strings.MenuShare, IconImageSource = ImageSource.FromFile("ShareWhite.png"), Command = _sensorDetailsVm.ShareCommand });
            SetToolbarItemIsEnabled(Strings.MenuShare, false);
            ToolbarItems.Add(new ToolbarItem { Text = Strings.MenuSendEmail, IconImageSource = ImageSource.FromFile("SendWhite.png"), Command = _sensorDetailsVm.SendEmailCommand });
            SetToolbarItemIsEnabled(Strings.MenuSendEmail, false);
            // The net state of Share and Send Email is HasValidData: enabled only when the loaded
            // data is valid.
            SetToolbarItemIsEnabled(Strings.MenuShare, _sensorDetailsVm.HasValidData);
            SetToolbarItemIsEnabled(Strings.MenuSendEmail, _sensorDetailsVm.HasValidData);
            // The summary tab is requested first and awaited, so its main-thread update is queued
            // before the event tabs are requested.
            await AddDetailsPagesAsync();
            // Not awaited: this call only starts the background build, and the tabs are added
            // later on the main thread.
            AddEventPagesAsync();
            this.LogInfo("OnAppearing() <<<");
        }

        /// <summary>
        /// One event can name several records, and each guid is forwarded with the same location
        /// text and upload flag; a null isUploaded is passed on unchanged.
        /// </summary>
        private void OnDataChanged(List<string> guidDs, string geoLocationText, bool? isUploaded)
        {
            foreach (string guidD in guidDs)
            {
                this.LogInfo($"OnDataChanged([{guidD}]: '{geoLocationText}')");
                _sensorDetailsVm?.DataChanged(guidD, geoLocationText, isUploaded);
            }
        }

        private void OnViewModelPropertyChanged(object sender, PropertyChangedEventArgs eventArgs)
        {
            // A null or empty property name carries no single property to react to, so it is
            // ignored.
            if (string.IsNullOrEmpty(eventArgs.PropertyName))
            {
                return;
            }
            this.LogInfo($"OnViewModelPropertyChanged('{eventArgs.PropertyName}')");
            switch (eventArgs.PropertyName)
            {
                case nameof(SensorDetailsViewModel.ShowEventStatus):
                    // AddEventPagesAsync adds nothing unless both HasValidData and ShowEventStatus
                    // are true, so a change to false leaves any existing event tabs in place.
                    AddEventPagesAsync();
                    break;
                case nameof(SensorDetailsViewModel.ShowCloudUploadDone):
                    // Only a change to true enables factory reset; a change back to false does not
                    // disable it.
                    if (_sensorDetailsVm.ShowCloudUploadDone)
                    {
                        SetToolbarItemIsEnabled(Strings.MenuFactoryReset, true);
                    }
                    break;
                default:
                    break;
            }
        }

        private async Task AddDetailsPagesAsync()
        {
            this.LogInfo("AddDetailsPagesAsync() >>>");
            // The continuation runs on a pool thread, and Children may only be changed on the main
            // thread, hence BeginInvokeOnMainThread.
            await BuildDetailsPage().ContinueWith(task =>
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    try
                    {
                        // If BuildDetailsPage failed, page is null. page.GetType then throws
                        // before Children.Clear, the catch logs it, and the loading view stays as
                        // the only tab.
                        Page page = task.Result;
                        this.LogInfo($"AddDetailsPagesAsync() -> Children.Add({page.GetType().Name})");
                        Children.Clear();
                        Children.Add(page);
                    }
                    catch (Exception exception)
                    {
                        this.LogError(exception);
                    }
                });
            });
            this.LogInfo("AddDetailsPagesAsync() <<<");
        }

        private void AddEventPagesAsync()
        {
            // Event tabs are built only when the record has valid data and event status is to be
            // shown.
            if (!_sensorDetailsVm.HasValidData || !_sensorDetailsVm.ShowEventStatus)
            {
                return;
            }
            this.LogInfo("AddEventPagesAsync() >>>");
            BuildEventPages().ContinueWith(task =>
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    try
                    {
                        // BuildEventPages catches its own exceptions, so the list can be partial:
                        // if creating the second page throws, the first page is still returned and
                        // added.
                        foreach (Page page in task.Result)
                        {
                            this.LogInfo($"AddEventPagesAsync() -> Children.Add({page.GetType().Name})");
                            Children.Add(page);
                        }
                    }
                    catch (Exception exception)
                    {
                        this.LogError(exception);
                    }
                });
            });
            this.LogInfo("AddEventPagesAsync() <<<");
        }

        /// <summary>
        /// Hands the page to the App instance for memory tracking; if the current application is
        /// not an App, nothing happens.
        /// </summary>
        private static void MonitorClassMemoryUsage(WeakReference weakReference)
        {
            (Xamarin.Forms.Application.Current as App)?.MonitorClassMemoryUsage(weakReference);
        }

        private async Task<Page> BuildDetailsPage()
        {
            // Stays null if the summary page constructor throws, and that null is what
            // AddDetailsPagesAsync receives.
            Page page = null;
            // The page is constructed on a thread-pool thread, away from the UI thread.
            await Task.Run(() =>
            {
                try
                {
                    page = new SensorDetailsSummaryPage();
                    MonitorClassMemoryUsage(new WeakReference(page, true));
                }
                catch (Exception exception)
                {
                    this.LogError(exception);
                }
            });
            return page;
        }

        private async Task<IEnumerable<Page>> BuildEventPages()
        {
            var pages = new List<Page>();
            await Task.Run(() =>
            {
                try
                {
                    // Checked again here because ShowEventStatus may have changed between the
                    // guard in AddEventPagesAsync and this background run.
                    if (_sensorDetailsVm.ShowEventStatus)
                    {
                        // Tabs are appended in a fixed order: shock events, shock details,
                        // temperature events, environmental conditions, activity events. Each page
                        // gets ShowDetailsSummaryExecute and a view model over the same
                        // SensorDetails.
                        if (_sensorDetailsVm.SensorDetails.HasShockEvents)
                        {
                            var vm = new SensorDetailsShockEventsViewModel(_sensorDetailsVm.SensorDetails);
                            var page = new SensorDetailsShockEventsPage(_sensorDetailsVm.ShowDetailsSummaryExecute, vm);
                            MonitorClassMemoryUsage(new WeakReference(page, true));
                            pages.Add(page);
                        }
                        if (_sensorDetailsVm.SensorDetails.HasShockDetails)
                        {
                            var vm = new SensorDetailsShockDetailsViewModel(_sensorDetailsVm.SensorDetails);
                            var page = new SensorDetailsShockDetailsPage(_sensorDetailsVm.ShowDetailsSummaryExecute, vm);
                            MonitorClassMemoryUsage(new WeakReference(page, true));
                            pages.Add(page);
                        }
                        // Temperature events also require that the sensor type supports the
                        // temperature feature.
                        if (_sensorDetailsVm.SensorDetails.HasTemperatureEvents && _sensorDetailsVm.SensorDetails.SensorType.SupportsTemperatureFeature())
                        {
                            var vm = new SensorDetailsTemperatureEventsViewModel(_sensorDetailsVm.SensorDetails);
                            var page = new SensorDetailsTemperatureEventsPage(_sensorDetailsVm.ShowDetailsSummaryExecute, vm);
                            MonitorClassMemoryUsage(new WeakReference(page, true));
                            pages.Add(page);
                        }
                        // Environmental conditions also require that the sensor type supports the
                        // climate feature.
                        if (_sensorDetailsVm.SensorDetails.HasEnvironmentalConditions && _sensorDetailsVm.SensorDetails.SensorType.SupportsClimateFeature())
                        {
                            var vm = new SensorDetailsEnvironmentalConditionsViewModel(_sensorDetailsVm.SensorDetails);
                            var page = new SensorDetailsEnvironmentalConditionPage(_sensorDetailsVm.ShowDetailsSummaryExecute, vm);
                            MonitorClassMemoryUsage(new WeakReference(page, true));
                            pages.Add(page);
                        }
                        if (_sensorDetailsVm.SensorDetails.HasActivityEvents)
                        {
                            var vm = new SensorDetailsActivityEventsViewModel(_sensorDetailsVm.SensorDetails);
                            var page = new SensorDetailsActivityEventsPage(_sensorDetailsVm.ShowDetailsSummaryExecute, vm);
                            MonitorClassMemoryUsage(new WeakReference(page, true));
                            pages.Add(page);
                        }
                    }
                }
                catch (Exception exception)
                {
                    this.LogError(exception);
                }
            });
            return pages;
        }

        /// <summary>
        /// Changes only the first toolbar item whose text equals the given text exactly. If no item
        /// matches, as with factory reset when it was not added, the call does nothing, which lets
        /// OnViewModelPropertyChanged call it unconditionally.
        /// </summary>
        private void SetToolbarItemIsEnabled(string toolbarItemText, bool isEnabled)
        {
            foreach (ToolbarItem toolbarItem in ToolbarItems)
            {
                if (toolbarItem.Text.Equals(toolbarItemText))
                {
                    toolbarItem.IsEnabled = isEnabled;
                    break;
                }
            }
        }
    }
}
