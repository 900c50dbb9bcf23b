/*
 * Backs the sensor details tabbed screens. GetSensorData records the current GUID and status
 * values, loads the stored record for that GUID off the main thread, wraps it in a
 * SensorDetailsModel and builds the event icon list and the status and settings summary lists the
 * pages bind to. DataChanged later pushes geolocation and cloud-upload updates, and a lock on the
 * current GUID lets it drop callbacks for any other sensor. Event icons switch the TabbedPage to a
 * matching child page, and a double tap opens a PIN popup whose result is stored through
 * IDataService. Email and share build their files through IDataService, while factory reset is
 * enabled only once the record is uploaded and, after confirmation, starts a BLE session with a
 * reset writer.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using DataModel;
using DataModel.Enums;
using EldaDor.Helpers;
using EldaDor.Interfaces;
using EldaDor.Models;
using EldaDor.ViewModels.Items;
using EldaDor.Pages.Modeless;
using EldaDor.Pages.Popup;
using EldaDor.Services;
using Rg.Plugins.Popup.Services;
using Xamarin.Essentials;
using Xamarin.Forms;
using Language;
using Logging;  
using DataModel.Extension;
using DataModel.Ble;

namespace EldaDor.ViewModels.Pages
{
    /// <summary>
    /// Derives from BleServiceViewModel, whose StartBleCommunication call and SetupBleWriter and
    /// ActivityFinishedWithResult overrides at the end of this class make up the factory reset
    /// flow.
    /// </summary>
    public class SensorDetailsViewModel : BleServiceViewModel
    {   /// <summary>
        /// DataService instance to use.
        /// </summary>
        private readonly IDataService _dataService;
        /// <summary>
        /// Non-null only while the PIN popup is open; DoubleTapExecuteAsync, OnEnterPinDialogClose
        /// and IsEditPinActive all read it to keep a single popup at a time.
        /// </summary>
        private EnterPinPopupPage _enterPinPopupPage = null;
        /// <summary>
        /// Starts as an empty model so bindings and ShowEventStatus have an object before the first
        /// load; GetSensorData replaces it for each loaded record.
        /// </summary>
        private SensorDetailsModel _sensorDetails = new SensorDetailsModel();
        private bool _hasValidData = false;
        /// <summary>
        /// These three lists stay null until a record has been loaded by GetSensorData.
        /// </summary>
        private ObservableCollection<SummaryItem> _summaryStatusItems = null;
        private ObservableCollection<SummaryItem> _summarySettingsItems = null;
        private ObservableCollection<EventIconItem> _eventIconItems = null;

        private bool _withCloudConnection = false;
        private bool _isUploaded = false;
        /// <summary>
        /// GUID of the sensor currently shown; it is written in GetSensorData and compared in
        /// DataChanged, both only while holding _guidDLock.
        /// </summary>
        private string _guidD = string.Empty;
        private readonly object _guidDLock = new object();

        private bool _showGeoLocationStatus = true;
        /// <summary>
        /// Holds the normalized text; the GeoLocationText setter replaces null or empty input with
        /// Strings.LocationUnknown before storing it.
        /// </summary>
        private string _geoLocationText = null;

        /// <summary>
        /// Resolves the data service from the app's service container and wires the commands;
        /// FactoryResetCommand's can-execute check is re-queried every time IsUploaded is assigned.
        /// </summary>
        public SensorDetailsViewModel() : base()
        {
            this.LogInfo("SensorDetailsViewModel()");
            _dataService = App.GetService<IDataService>();
            SendEmailCommand = new Command(SendEmailExecute);
            ShareCommand = new Command(ShareExecute);
            FactoryResetCommand = new Command(FactoryResetExecute, FactoryResetCanExecute);
            DoubleTapCommand = new Command(DoubleTapExecuteAsync);
        }

        protected override void OnLifetimeNfcRead()
        {
            this.LogInfo("OnLifetimeNfcRead()");

            // Closes any open PIN popup without saving before the base class handles the NFC read;
            // when no popup is open, OnEnterPinDialogClose returns at once.
            OnEnterPinDialogClose(false, String.Empty);
            base.OnLifetimeNfcRead();
        }

        /// <summary>
        /// Bottom page reference required to change different tab pages.
        /// </summary>
        public TabbedPage Page { private get; set; }

        /// <summary>
        /// Command to send an email.
        /// </summary>
        public Command SendEmailCommand { get; }
        /// <summary>
        /// Command to share a glog file.
        /// </summary>
        public Command ShareCommand { get; }
        /// <summary>
        /// Factory reset command...
        /// </summary>
        public Command FactoryResetCommand { get; }

        /// <summary>
        /// Command to open the PIN entry dialog.
        /// </summary>
        public Command DoubleTapCommand { get; }

        /// <summary>
        /// A null argument means that value is left unchanged, so callers can update location and
        /// upload state independently. Example: DataChanged(currentGuid, null, true) marks the
        /// record uploaded, enabling factory reset, and leaves the location text as it was.
        /// </summary>
        public void DataChanged(string guidD, string geoLocationText, bool? isUploaded)
        {
            // GetSensorData swaps _guidD under the same lock. Updates for any other GUID are
            // dropped, which keeps a late callback from an earlier sensor from overwriting this
            // screen.
            lock (_guidDLock)
            {
                if (!_guidD.Equals(guidD))
                {
                    return;
                }

                if (geoLocationText != null)
                {
                    GeoLocationText = geoLocationText;
                }

                if (isUploaded != null)
                {
                    IsUploaded = isUploaded.Value;
                }
            }
        }

        public bool WithCloudConnection
        {
            get => _withCloudConnection;
            private set => SetProperty(ref _withCloudConnection, value);
        }

        /// <summary>
        /// Private, and assigned directly rather than through SetProperty, so every assignment
        /// raises the three derived cloud properties and re-evaluates FactoryResetCommand, even
        /// when the value does not change.
        /// </summary>
        private bool IsUploaded
        {
            get => _isUploaded;
            set
            {
                _isUploaded = value;
                OnPropertyChanged(nameof(ShowCloudUploadDone));
                OnPropertyChanged(nameof(ShowCloudUploading));
                OnPropertyChanged(nameof(CloudStatusText));
                FactoryResetCommand.ChangeCanExecute();
            }
        }

        public bool ShowCloudUploadDone => IsUploaded;

        public bool ShowCloudUploading => !IsUploaded;

        /// <summary>
        /// Picks the localized status text from the upload flag; it is raised together with the two
        /// visibility flags above.
        /// </summary>
        public string CloudStatusText => IsUploaded ? Strings.CloudTransferDone : Strings.CloudTransferPending;

        public bool ShowGeoLocationStatus
        {
            get => _showGeoLocationStatus;
            set => SetProperty(ref _showGeoLocationStatus, value);
        }

        /// <summary>
        /// Compares the stored text against the localized placeholder strings, so these flags rely
        /// on the setter having turned empty input into Strings.LocationUnknown.
        /// </summary>
        public bool ShowIsSearchingGeolocation => _geoLocationText.Equals(Strings.LocationSearching);

        public bool ShowGeoLocationNotAvailable => _geoLocationText.Equals(Strings.LocationUnknown);

        /// <summary>
        /// A location counts as available only when the text is neither the searching placeholder
        /// nor the unknown placeholder.
        /// </summary>
        public bool ShowGeoLocationAvailable => ShowIsSearchingGeolocation == false &&
                                                ShowGeoLocationNotAvailable == false;

        public string GeoLocationText
        {
            get => _geoLocationText;
            set
            {
                
                // Example: an empty value is stored as Strings.LocationUnknown, so
                // ShowGeoLocationNotAvailable becomes true and ShowGeoLocationAvailable becomes
                // false.
                string geoLocationText = String.IsNullOrEmpty(value) ? Strings.LocationUnknown : value;
                this.LogInfo($"GeoLocationText='{geoLocationText}'");

                SetProperty(ref _geoLocationText, geoLocationText);
                // The three derived flags have no backing fields, so they are raised explicitly
                // after every assignment to keep the bound views in step.
                OnPropertyChanged(nameof(ShowIsSearchingGeolocation));
                OnPropertyChanged(nameof(ShowGeoLocationNotAvailable));
                OnPropertyChanged(nameof(ShowGeoLocationAvailable));
            }
            
        }

        public bool HasValidData
        {
            get => _hasValidData;
            private set => SetProperty(ref _hasValidData, value);
        }

        public SensorDetailsModel SensorDetails
        {
            get => _sensorDetails;
            private set => SetProperty(ref _sensorDetails, value);
        }

        public ObservableCollection<SummaryItem> SummaryStatusItems
        {
            get => _summaryStatusItems;
            set => SetProperty(ref _summaryStatusItems, value);
        }

        public ObservableCollection<SummaryItem> SummarySettingsItems
        {
            get => _summarySettingsItems;
            set => SetProperty(ref _summarySettingsItems, value);
        }

        public ObservableCollection<EventIconItem> EventIconItems
        {
            get => _eventIconItems;
            set => SetProperty(ref _eventIconItems, value);
        }

        /// <summary>
        /// True when the entered PIN matches the record's display PIN by CompareExt. The double-tap
        /// handler returns early while this is true, and the flag is raised again after a PIN is
        /// saved.
        /// </summary>
        public bool ShowEventStatus => _sensorDetails.DisplayPin.CompareExt(_sensorDetails.EnteredPin);

        public bool ShowGuid => false;

        /// <summary>
        /// The old summary's maintenance list; this version's sensor data holds no maintenance entries.
        /// </summary>
        public List<MaintenanceInfoViewModel> MaintenanceInfos { get; } = new List<MaintenanceInfoViewModel>();

        public string HeaderMaintenanceInfos => Strings.HeaderMaintenanceInfos;

        /// <summary>
        /// Call once for each sensor shown. The GUID and status values are switched before loading,
        /// and HasValidData stays false until both summary lists have been rebuilt.
        /// </summary>
        public async Task GetSensorData(SensorType sensorType, string guidD, string enteredPin, 
                                        bool withCloudConnection, bool isUploaded, 
                                        string geoLocationText)
        {
            IsBusy = true;
            HasValidData = false;

            // The GUID and its initial status values are switched as one step under the lock. A
            // concurrent DataChanged therefore sees either the old GUID with the old values or the
            // new GUID with the new values.
            lock (_guidDLock)
            {
                _guidD = guidD;
                WithCloudConnection = withCloudConnection;
                IsUploaded = isUploaded;
                GeoLocationText = geoLocationText;
            }

            // The record is loaded off the main thread; the item lists are built and the bound
            // properties raised on the main thread. IsBusy is cleared in finally so the busy
            // indicator ends even when loading throws.
            await Device.InvokeOnMainThreadAsync(async () =>
            {
                // Waits 250 ms on the main thread before loading starts; IsBusy is already true
                // during this pause.
                await Task.Delay(250);
                try
                {
                    // The lookup by sensor type and GUID runs on the thread pool, and awaiting it
                    // inside this main-thread delegate brings the continuation back to the main
                    // thread.
                    var record = await Task.Run(() => _dataService.GetRecordGlogSensorModel(sensorType, guidD));
                    // When no record exists for the GUID, HasValidData stays false and the lists
                    // are not replaced.
                    if (record != null)
                    {
                        SensorDetails = new SensorDetailsModel(record,
                                                               App.GetService<ITextBuilder>(),
                                                               App.ColorResources)
                        {
                            EnteredPin = enteredPin
                        };

                        // Rebuilt from scratch on every load, so icons from an earlier record
                        // never remain; the list stays empty when the record has no events.
                        EventIconItems = new ObservableCollection<EventIconItem>();
                        if (SensorDetails.HasNoEvents == false)
                        {
                            if (SensorDetails.HasShockEvents)
                            {
                                // Icons are added in a fixed order (shock, shock details,
                                // temperature, humidity), each labelled with its count in
                                // parentheses and wired to a command that switches tabs.
                                EventIconItems.Add(new EventIconItem(ImageSource.FromFile("EventShockRedXl.png"),
                                                                     new Command(ShowShockEventsExecute),
                                                                        $"({SensorDetails.ShockEventsCount})"));
                            }

                            if (SensorDetails.HasShockDetails)
                            {
                                ImageSource imageSource;
                                // The image is chosen by the classification and whether it was
                                // exceeded, and the red variant is used when it was exceeded. Any
                                // classification other than the three listed, ClassificationNone
                                // included, gets the generic red details icon.
                                switch (SensorDetails.EN60721Classification)
                                {
                                    case EN60721Class.Classification2M4:
                                        imageSource = SensorDetails.EN60721ClassExceeded
                                            ? ImageSource.FromFile("EventShockDetailsRedXlEN60721_3_2M4.png")
                                            : ImageSource.FromFile("EventShockDetailsXlEN60721_3_2M4.png");
                                        break;
                                    case EN60721Class.Classification2M5:
                                        imageSource = SensorDetails.EN60721ClassExceeded
                                            ? ImageSource.FromFile("EventShockDetailsRedXlEN60721_3_2M5.png")
                                            : ImageSource.FromFile("EventShockDetailsXlEN60721_3_2M5.png");
                                        break;
                                    case EN60721Class.Classification2M6:
                                        imageSource = SensorDetails.EN60721ClassExceeded
                                            ? ImageSource.FromFile("EventShockDetailsRedXlEN60721_3_2M6.png")
                                            : ImageSource.FromFile("EventShockDetailsXlEN60721_3_2M6.png");
                                        break;
                                    default:
                                        imageSource = ImageSource.FromFile("EventShockDetailsRedXl.png");
                                        break;
                                }

                                // Example: classification 2M5 with 3 class events among 12 shock
                                // details gives "(3/12)"; with no classification and 12 shock
                                // details the label is "(12)".
                                string text = SensorDetails.EN60721Classification == EN60721Class.ClassificationNone
                                    ? $"({SensorDetails.ShockDetailsCount})"
                                    : $"({SensorDetails.EN60721ClassCount}/{SensorDetails.ShockDetailsCount})";
                                EventIconItems.Add(new EventIconItem(imageSource, new Command(ShowShockDetailsExecute), text));
                            }

                            if (SensorDetails.HasTemperatureEvents)
                            {
                                EventIconItems.Add(new EventIconItem(ImageSource.FromFile("EventTemperatureRedXl.png"),
                                                                     new Command(ShowTemperatureEventsExecute),
                                                                        $"({SensorDetails.TemperatureEventsCount})"));
                            }

                            if (SensorDetails.HasHumidityEvents)
                            {
                                EventIconItems.Add(new EventIconItem(ImageSource.FromFile("EventHumidityRedXl.png"),
                                                                     new Command(ShowHumidityEventsExecute),
                                                                        $"({SensorDetails.HumidityEventsCount})"));
                            }
                        }

                        // The status rows have a fixed order and always seven entries; only Start
                        // and Stop carry a color from the model.
                        SummaryStatusItems = new ObservableCollection<SummaryItem>
                        {
                            new SummaryItem(Strings.SensorId, SensorDetails.SensorId),
                            new SummaryItem(Strings.Usage, SensorDetails.Usage),
                            new SummaryItem(Strings.BatteryCapacity, SensorDetails.BatteryCapacity),
                            new SummaryItem(Strings.Recording, SensorDetails.Recording),
                            new SummaryItem(Strings.Start, SensorDetails.Start, SensorDetails.StartColor),
                            new SummaryItem(Strings.Stop, SensorDetails.Stop, SensorDetails.StopColor),
                            new SummaryItem(Strings.Read, SensorDetails.Read)
                        };
                        // The profile name is always the first settings row and the temperature
                        // range is always present; every other row depends on the sensor's
                        // features.
                        SummarySettingsItems = new ObservableCollection<SummaryItem>
                        {
                            new SummaryItem(Strings.ProfileName, SensorDetails.ProfileName)
                        };
                        // The shock settings rows appear only when shock recording is active, and
                        // the EN60721 row additionally requires a sensor type that supports that
                        // feature.
                        if (SensorDetails.IsShockActive)
                        {
                            SummarySettingsItems.Add(new SummaryItem(Strings.AccelerationThreshold,
                                                                     SensorDetails.AccelerationThreshold));
                            SummarySettingsItems.Add(new SummaryItem(Strings.MinimumShockDuration,
                                                                     SensorDetails.MinimumShockDuration));
                            SummarySettingsItems.Add(new SummaryItem(Strings.DataRate,
                                                                     SensorDetails.DataRate));

                            if (SensorTypes.SupportsEN60721Feature(SensorDetails.SensorType))
                            {
                                SummarySettingsItems.Add(new SummaryItem(Strings.EN60721Classification,
                                                                         SensorDetails.EN60721ClassificationAsText));
                            }
                        }

                        SummarySettingsItems.Add(new SummaryItem(Strings.TemperatureRange,
                                                                 SensorDetails.TemperatureRange));

                        // The humidity threshold row is added only for sensors with the climate
                        // feature.
                        if (SensorDetails.SupportsClimateFeature)
                        {
                            SummarySettingsItems.Add(new SummaryItem(Strings.HumidityThreshold,
                                                                     SensorDetails.HumidityRangeUpper));
                        }

                        // The activity interval and BLE communication rows are added only when the
                        // record carries extended configuration data.
                        if (SensorDetails.HasExtendedConfigData)
                        {
                            SummarySettingsItems.Add(new SummaryItem(Strings.ActivityEventInterval,
                                                                     SensorDetails.ActivityEventInterval));
                            SummarySettingsItems.Add(new SummaryItem(Strings.BleCommunication,
                                                                     SensorDetails.BleCommunicationStatus));
                        }

                        // Set last, so views and the email and share commands see valid data only
                        // after both summary lists are complete.
                        HasValidData = true;
                    }
                }
                catch (Exception exception)
                {
                    this.LogError(exception);
                }
                finally
                {
                    IsBusy = false;
                }
            });
        }

        /// <summary>
        /// Makes the first child of the tabbed Page that is of type T the current page, and does
        /// nothing when no child matches. Page must already be set, since only Children is checked
        /// for null.
        /// </summary>
        private void ShowChild<T>()
        {
            if (Page.Children == null)
            {
                return;
            }           

            foreach (Page child in Page.Children)
            {
                if (child is T)
                {
                    Page.CurrentPage = child;
                    break;
                }
            }
        }

        private void ShowShockEventsExecute()
        {
            ShowChild<SensorDetailsShockEventsPage>();
        }

        private void ShowShockDetailsExecute()
        {
            ShowChild<SensorDetailsShockDetailsPage>();
        }

        /// <summary>
        /// The temperature icon leads to the environmental condition page when the record has
        /// environmental conditions, and otherwise to the temperature events page.
        /// </summary>
        private void ShowTemperatureEventsExecute()
        {
            if (SensorDetails.HasEnvironmentalConditions)
            {
                ShowChild<SensorDetailsEnvironmentalConditionPage>();
            }
            else
            {
                ShowChild<SensorDetailsTemperatureEventsPage>();
            }
        }

        /// <summary>
        /// Humidity events are always shown on the environmental condition page.
        /// </summary>
        private void ShowHumidityEventsExecute()
        {
            ShowChild<SensorDetailsEnvironmentalConditionPage>();
        }

        /// <summary>
        /// Internal, so other parts of the app can switch back to the summary tab.
        /// </summary>
        internal void ShowDetailsSummaryExecute()
        {
            ShowChild<SensorDetailsSummaryPage>();
        }

        public bool IsEditPinActive => _enterPinPopupPage != null;
        /// <summary>
        /// Opens the PIN popup, starting with an empty entry, only when the PIN does not yet match,
        /// a Page is set, and no PIN popup is already open.
        /// </summary>
        private async void DoubleTapExecuteAsync()
        {
            if (ShowEventStatus || Page == null)
            {
                return;
            }

            if (_enterPinPopupPage != null)
            {
                return;
            }

            _enterPinPopupPage = new EnterPinPopupPage(String.Empty);
            // The reference is weak, so the monitoring itself does not keep the popup alive once
            // it has been closed.
            MonitorClassMemoryUsage(new WeakReference(_enterPinPopupPage, true));

            _enterPinPopupPage.DialogClose += OnEnterPinDialogClose;
            await PopupNavigation.Instance.PushAsync(_enterPinPopupPage);
        }

        /// <summary>
        /// Also called from OnLifetimeNfcRead with saveData false. On save, the model's PIN is
        /// updated, ShowEventStatus is raised and the PIN is stored for the record's GUID. The
        /// handler is detached and the field cleared before the pop, so a repeated close returns
        /// early.
        /// </summary>
        private async void OnEnterPinDialogClose(bool saveData, string enteredPin)
        {
            if (_enterPinPopupPage == null)
            {
                return;
            }

            if (saveData)
            {
                _sensorDetails.EnteredPin = enteredPin;
                OnPropertyChanged(nameof(ShowEventStatus));

                _dataService.SetRecordEnteredPin(_sensorDetails.GuidD, enteredPin);
            }

            _enterPinPopupPage.DialogClose -= OnEnterPinDialogClose;
            _enterPinPopupPage = null;

            // Pops the topmost popup only when the popup stack is not empty.
            if (PopupNavigation.Instance.PopupStack.Count > 0)
            {
                await PopupNavigation.Instance.PopAsync(true);
            }
        }

        /// <summary>
        /// Requires a loaded record, since both summary lists are read here. The same key/value
        /// rows feed both the email body and the summary attachment.
        /// </summary>
        private async void SendEmailExecute()
        {
            this.LogInfo($"Sending email with attachment (GUID:{SensorDetails.GuidD})...");
            try
            {
                bool isDeviceiOS = DeviceInfo.Platform.Equals(DevicePlatform.iOS);

                List<KeyValuePair<string, string>> statusSettingsItems =
                                            new List<KeyValuePair<string, string>>(SummaryStatusItems.Count +
                                                                                   SummarySettingsItems.Count);
                statusSettingsItems.AddRange(SummaryStatusItems.Select(item => new KeyValuePair<string, string>(item.Key, item.Value)));
                statusSettingsItems.AddRange(SummarySettingsItems.Select(item => new KeyValuePair<string, string>(item.Key, item.Value)));

                // Recipients come from Settings.EmailAddresses. iOS gets an HTML body and other
                // platforms plain text. Attachments are the glog file, sent as an octet-stream,
                // and the summary file, sent as text/plain.
                var message = new EmailMessage
                {
                    To = DataModel.Email.Addresses.ToStringList(Settings.EmailAddresses).ToList(),
                    Subject = Strings.BelmetecGlogEmailSubject,
                    BodyFormat = isDeviceiOS ? EmailBodyFormat.Html : EmailBodyFormat.PlainText,
                    Body = isDeviceiOS ? _dataService.BuildRecordHtmlEmailBody(statusSettingsItems) : _dataService.BuildRecordPlainEmailBody(statusSettingsItems),
                    Attachments = new List<EmailAttachment>
                    {
                        new EmailAttachment(_dataService.BuildRecordGlogFile(SensorDetails.SensorType, SensorDetails.GuidD),
                                            "application/octet-stream"),
                        new EmailAttachment(_dataService.BuildRecordSummaryFile(statusSettingsItems, SensorDetails.GuidD),
                                            "text/plain")
                    }
                };
                await Email.ComposeAsync(message);
            }
            catch (FeatureNotSupportedException exception)
            {
                // A platform without email support gets its own message, while every other
                // exception shows the generic failure alert.
                this.LogError(exception);
                await Page.DisplayAlert(Strings.MessageHeaderError, Strings.EmailNotSupported, Strings.Ok);
            }
            catch (Exception exception)
            {
                this.LogError(exception);
                await Page.DisplayAlert(Strings.MessageHeaderError, Strings.SendingEmailFailed, Strings.Ok);
            }
        }

        private async void ShareExecute()
        {
            this.LogInfo($"Share file (GUID:{SensorDetails.GuidD})...");
            try
            {
                // The shared file's title is the record GUID with a .glog extension, for example
                // "<guid>.glog".
                string title = $"{SensorDetails.GuidD}.glog";
                string glogFile = _dataService.BuildRecordGlogFile(SensorDetails.SensorType, SensorDetails.GuidD);
                await Share.RequestAsync(new ShareFileRequest
                {
                    Title = title,
                    File = new ShareFile(glogFile)
                });
            }
            catch (Exception exception)
            {
                this.LogError(exception);
                await Page.DisplayAlert(Strings.MessageHeaderError, Strings.SendingEmailFailed, Strings.Ok);
            }
        }

        /// <summary>
        /// Factory reset can run only after the record has been uploaded; this is re-evaluated from
        /// the IsUploaded setter.
        /// </summary>
        private bool FactoryResetCanExecute()
        {
            return IsUploaded;
        }

        private ConfirmationPopupPage _confirmationPopupPage = null;
        /// <summary>
        /// The confirmation flow ends in OnConfirmationDialogClose, which starts BLE communication
        /// only when the dialog was confirmed.
        /// </summary>
        private async void FactoryResetExecute()
        {
            // Only one confirmation dialog is tracked; a tap while it is shown does nothing. Back
            // closes it without DialogClose, so its handler is detached before a new one opens.
            if (_confirmationPopupPage != null)
            {
                if (PopupNavigation.Instance.PopupStack.Contains(_confirmationPopupPage))
                {
                    return;
                }

                _confirmationPopupPage.DialogClose -= OnConfirmationDialogClose;
            }

            _confirmationPopupPage = new ConfirmationPopupPage();            
            MonitorClassMemoryUsage(new WeakReference(_confirmationPopupPage, true));

            _confirmationPopupPage.DialogClose += OnConfirmationDialogClose;
            await PopupNavigation.Instance.PushAsync(_confirmationPopupPage);
        }

        /// <summary>
        /// The handler is detached and the field cleared before popping, so a second close returns
        /// early. When the dialog was confirmed, the BLE session with the sensor ID is started only
        /// after the popup has been dismissed.
        /// </summary>
        private async void OnConfirmationDialogClose(bool cancelPressed)
        {
            if (_confirmationPopupPage == null)
            {
                return;
            }

            _confirmationPopupPage.DialogClose -= OnConfirmationDialogClose;
            _confirmationPopupPage = null;

            if (PopupNavigation.Instance.PopupStack.Count > 0)
            {
                await PopupNavigation.Instance.PopAsync(true);
            }

            if (cancelPressed == false)
            {
                StartBleCommunication(SensorDetails.SensorId);
            }
        }

        /// <summary>
        /// For this view, the BLE session uses a BluetoothResetWriter built from the connected
        /// device and its sensor ID.
        /// </summary>
        protected override void SetupBleWriter(BleBelmetecDevice bleDevice)
        {
            this.LogInfo($"SetupBleWriter(ID='{bleDevice.SensorId}')");
            SetBluetoothBaseWriter(new BluetoothResetWriter(bleDevice.Device, bleDevice.SensorId));
        }

        /// <summary>
        /// On success, an information alert is shown and the current Shell page is then popped,
        /// which leaves the details screen. Any other result shows an error alert and keeps the
        /// screen open.
        /// </summary>
        protected override async void ActivityFinishedWithResult(GattRxTxWriteResult gattRxTxWriteResult)
        {
            this.LogInfo($"Factory reset Sensor ID '{SensorDetails.SensorId}' finished with result '{gattRxTxWriteResult}'");
            if (gattRxTxWriteResult == GattRxTxWriteResult.Success)
            {
                await Page.DisplayAlert(Strings.MessageHeaderInformation, Strings.FactoryResetSucceeded, Strings.Ok);

                await Shell.Current.Navigation.PopAsync();
            }
            else
            {
                await Page.DisplayAlert(Strings.MessageHeaderError, Strings.FactoryResetFailed, Strings.Ok);
            }
        }
    }
}
