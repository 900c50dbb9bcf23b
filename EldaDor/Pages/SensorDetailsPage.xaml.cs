/*
 * Shows a sensor's details as a set of child pages driven by the shared App.SensorDetailsVm,
 * either for a stored history record or, when a sensor id and battery capacity are given, as an
 * empty placeholder. Each time the page appears it subscribes to view model changes, shows a
 * loading page, loads the sensor data through the view model, and then swaps in a summary page
 * followed by event pages chosen from the loaded details. Page objects are built on background
 * tasks and attached to Children only on the main thread. Event pages are added again whenever the
 * view model raises ShowEventStatus, until OnDisappearing unsubscribes.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using DataModel;
using EldaDor.Models;
using EldaDor.ViewModels.Pages;
using Language;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace EldaDor.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SensorDetailsPage
    {
        /// <summary>
        /// Same instance as App.SensorDetailsVm, set once in the private constructor, which also
        /// registers this page on it.
        /// </summary>
        private readonly SensorDetailsViewModel _sensorDetailsVm;
        private readonly HistoryRecord _historyRecord;
        private readonly string _sensorId;
        private readonly string _batteryCapacity;

        /// <summary>
        /// Record mode: OnAppearing loads this record's data through the view model, and the id
        /// fields stay null so the empty-page branch is skipped.
        /// </summary>
        public SensorDetailsPage(HistoryRecord historyRecord)
            : this()
        {
            _historyRecord = historyRecord;
            _sensorId = null;
            _batteryCapacity = null;
        }

        /// <summary>
        /// Placeholder mode: when both strings are non-empty, OnAppearing shows
        /// SensorDetailsEmptyPage and never reads the history record.
        /// </summary>
        public SensorDetailsPage(string sensorId, string batteryCapacity)
             : this()
        {
            _historyRecord = null;
            _sensorId = sensorId;
            _batteryCapacity = batteryCapacity;
        }

        /// <summary>
        /// Shared by both public constructors through this(), so it runs before their field
        /// assignments.
        /// </summary>
        private SensorDetailsPage()
        {
            InitializeComponent();

            BindingContext = _sensorDetailsVm = App.SensorDetailsVm;
            _sensorDetailsVm.Page = this;
        }

        /// <summary>
        /// Removes the handler added in OnAppearing, so each appearance holds exactly one
        /// subscription.
        /// </summary>
        protected override void OnDisappearing()
        {
            _sensorDetailsVm.PropertyChanged -= OnViewModelPropertyChanged;
            base.OnDisappearing();
        }

        /// <summary>
        /// Errors from any step inside the try are collected and shown as one alert after it.
        /// </summary>
        protected override async void OnAppearing()
        {
            base.OnAppearing();

            _sensorDetailsVm.PropertyChanged += OnViewModelPropertyChanged;

            var noErrors = true;
            var errorMessage = string.Empty;

            try
            {
                // The email action stays disabled until the sensor data has loaded.
                SetToolbarItemIsEnabled(Strings.MenuSendEmail, false);
                Children.Clear();
                Children.Add(new SensorDetailsLoading
                {
                    IconImageSource = Device.RuntimePlatform == Device.iOS ? ImageSource.FromFile("TabIconSummary.png") : null
                });

                // Both strings must be non-empty; with only one of them set, the code falls
                // through to the history record path.
                if (!string.IsNullOrEmpty(_sensorId) && !string.IsNullOrEmpty(_batteryCapacity))
                {
                    Children.Clear();
                    Children.Add(new SensorDetailsEmptyPage(_sensorId, _batteryCapacity)
                    {
                        IconImageSource = Device.RuntimePlatform == Device.iOS ? ImageSource.FromFile("TabIconSummary.png") : null
                    });

                    return;
                }

                await _sensorDetailsVm.GetSensorData(_historyRecord.SensorType, _historyRecord.GuidD, _historyRecord.EnteredPin, _historyRecord.WithCloudConnection(), _historyRecord.IsUploaded, _historyRecord.LocationAddress);

                SetToolbarItemIsEnabled(Strings.MenuSendEmail, true);

                // The continuation only posts the swap to the main thread, so the await returns
                // once the swap is queued, not once the summary is shown; the event pages from
                // AddEventPagesAsync are posted afterwards and land behind it.
                await BuildSummaryPage().ContinueWith(task => Device.BeginInvokeOnMainThread(() =>
                {
                    Children.Clear();
                    Children.Add(task.Result);
                }));

                // Not awaited; it adds event pages only if the data is valid and ShowEventStatus
                // is already set.
                AddEventPagesAsync();
            }
            catch (Exception exception)
            {
                noErrors = false;
                // For an exception whose message is "timeout", the alert text reads "Unable to get
                // sensor data (timeout).".
                errorMessage = string.Concat("Unable to get sensor data (", exception.Message, ").");
            }

            if (!noErrors)
                await DisplayAlert("Upps :(", errorMessage, Strings.Ok);
        }

        private void OnViewModelPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs eventArgs)
        {
            // A null or empty name, which signals that all properties changed, is ignored.
            if (string.IsNullOrEmpty(eventArgs.PropertyName)) return;

            if (eventArgs.PropertyName.Equals(nameof(SensorDetailsViewModel.ShowEventStatus)))
            {
                AddEventPagesAsync();
            }
        }

        private void AddEventPagesAsync()
        {
            // Requires both valid loaded data and the ShowEventStatus switch; otherwise nothing is
            // added.
            if (!_sensorDetailsVm.HasValidData || !_sensorDetailsVm.ShowEventStatus) return;

            // The temperature and climate tabs also require the sensor type to support the
            // feature; for example, HasTemperatureEvents true on a type without temperature
            // support gives no temperature tab.
            BuildEventPages(
                _sensorDetailsVm.SensorDetails.HasRotationalSpeedEvents,
                _sensorDetailsVm.SensorDetails.HasShockEvents,
                _sensorDetailsVm.SensorDetails.HasTemperatureEvents && _sensorDetailsVm.SensorDetails.SensorType.SupportsTemperatureFeature(),
                _sensorDetailsVm.SensorDetails.HasActivityEvents,
                _sensorDetailsVm.SensorDetails.HasEnvironmentalConditions && _sensorDetailsVm.SensorDetails.SensorType.SupportsClimateFeature()
                ).ContinueWith(task => Device.BeginInvokeOnMainThread(() =>
                {
                    // Appended after the existing children, so the summary page stays first.
                    foreach (var page in task.Result)
                    {
                        Children.Add(page);
                    }
                }));
        }

        /// <summary>
        /// Constructs the page on a thread-pool task and hands back either the page or the
        /// construction exception through a TaskCompletionSource.
        /// </summary>
        private static Task<Page> BuildSummaryPage()
        {
            var completionSource = new TaskCompletionSource<Page>();

            Task.Run(() =>
            {
                try
                {
                    var summaryPage = new SensorDetailsSummaryPage
                    {
                        IconImageSource = Device.RuntimePlatform == Device.iOS ? ImageSource.FromFile("TabIconSummary.png") : null
                    };

                    completionSource.SetResult(summaryPage);
                }
                catch (Exception exception)
                {
                    completionSource.SetException(exception);
                }
            });

            return completionSource.Task;
        }

        /// <summary>
        /// Tab order is fixed as rotational speed, shock, temperature, environmental conditions,
        /// then activity, regardless of parameter order; for example, only shock and temperature
        /// true yields two pages in that order, and all false yields an empty list.
        /// </summary>
        private static Task<IEnumerable<Page>> BuildEventPages(
            bool hasRotationalSpeedEvents,
            bool hasShockEvents,
            bool hasTemperatureEvents,
            bool hasActivityEvents,
            bool hasEnvironmentalConditions
            )
        {
            var completionSource = new TaskCompletionSource<IEnumerable<Page>>();

            Task.Run(() =>
            {
                try
                {
                    var eventPages = new List<Page>();

                    if (hasRotationalSpeedEvents)
                    {
                        eventPages.Add(new SensorDetailsRotationalSpeedEventsPage
                        {
                            IconImageSource = Device.RuntimePlatform == Device.iOS ? ImageSource.FromFile("TabIconRotationalSpeed.png") : null
                        });
                    }

                    if (hasShockEvents)
                    {
                        eventPages.Add(new SensorDetailsShockEventsPage
                        {
                            IconImageSource = Device.RuntimePlatform == Device.iOS ? ImageSource.FromFile("TabIconShock.png") : null
                        });
                    }

                    if (hasTemperatureEvents)
                    {
                        // Unlike the other tabs, this one gets its own view model built over the
                        // shared SensorDetails, plus the summary command from App.SensorDetailsVm.
                        eventPages.Add(new Modeless.SensorDetailsTemperatureEventsPage(App.SensorDetailsVm.ShowDetailsSummaryExecute, new SensorDetailsTemperatureEventsViewModel(App.SensorDetailsVm.SensorDetails))
                        {
                            IconImageSource = Device.RuntimePlatform == Device.iOS ? ImageSource.FromFile("TabIconTemperature.png") : null
                        });
                    }

                    if (hasEnvironmentalConditions)
                    {
                        eventPages.Add(new SensorDetailsEnvironmentalConditionPage
                        {
                            IconImageSource = Device.RuntimePlatform == Device.iOS ? ImageSource.FromFile("TabIconClimate.png") : null
                        });
                    }

                    if (hasActivityEvents)
                    {
                        eventPages.Add(new SensorDetailsActivityEventsPage
                        {
                            IconImageSource = Device.RuntimePlatform == Device.iOS ? ImageSource.FromFile("TabIconActivity.png") : null
                        });
                    }

                    completionSource.SetResult(eventPages);
                }
                catch (Exception exception)
                {
                    completionSource.SetException(exception);
                }
            });

            return completionSource.Task;
        }

        /// <summary>
        /// Matches items by exact text and changes only the first match; if none matches, nothing
        /// changes.
        /// </summary>
        private void SetToolbarItemIsEnabled(string toolbarItemText, bool isEnabled)
        {
            foreach (var toolbarItem in ToolbarItems)
            {
                if (!toolbarItem.Text.Equals(toolbarItemText)) continue;

                toolbarItem.IsEnabled = isEnabled;
                return;
            }
        }
    }
}
