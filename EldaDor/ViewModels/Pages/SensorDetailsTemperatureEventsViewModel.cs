/*
 * Shows logged temperature events as a list beside a navigable temperature chart that also draws
 * the sensor's lower and upper temperature bounds. Initialize loads the events and builds a
 * ChartDataModel. Each navigation command or row selection changes that model and calls
 * RefreshChart, which rebuilds the HTML, marks the list rows inside the chart window and updates
 * the navigation strip and button states.
 */
using System.Collections.ObjectModel;

using EldaDor.Interfaces;
using EldaDor.Models;
using EldaDor.ViewModels.Items;

using Logging;

using Xamarin.Forms;

#nullable disable

namespace EldaDor.ViewModels.Pages
{
    public class SensorDetailsTemperatureEventsViewModel : SensorDetailsItemsViewModelBase
    {
        private ChartDataModel _temperatureChartDataModel;
        private ObservableCollection<TemperatureEventViewModel> _logTemperatureEvents;
        private ListItemViewModelBase _selectedTemperatureEvent;

        public SensorDetailsTemperatureEventsViewModel(SensorDetailsModel sensorDetails) : base(sensorDetails)
        {
            this.LogInfo("SensorDetailsTemperatureEventsViewModel()");
        }

        /// <summary>
        /// Must run before any command or selection, because they all use the chart model created
        /// here.
        /// </summary>
        public void Initialize()
        {
            IsBusy = true;
            // Assigned before RefreshChart, which walks this list to set each row's chart flag.
            LogTemperatureEvents =
                new ObservableCollection<TemperatureEventViewModel>(SensorDetails.GetLogTemperatureEventVms());

            _temperatureChartDataModel =
                new ChartDataModel(SensorDetails.GetChartDataTemperatureEvents());

            RefreshChart();
            IsBusy = false;
        }

        public ObservableCollection<TemperatureEventViewModel> LogTemperatureEvents
        {
            get => _logTemperatureEvents;
            set => SetProperty(ref _logTemperatureEvents, value);
        }

        void RefreshChart(bool scrollList = true)
        {
            // The bounds are read from SensorDetails on every redraw rather than stored in the
            // chart model.
            ChartAsHtmlString =
                HtmlChartService.BuildTemperatureChart(_temperatureChartDataModel.ChartStartTimestamp,
                                                       _temperatureChartDataModel.ChartEndTimestamp,
                                                       _temperatureChartDataModel.ChartData,
                                                       SensorDetails.TemperatureLowerBound,
                                                       SensorDetails.TemperatureUpperBound);
            CurrentTimespan = _temperatureChartDataModel.ChartCurrentTimespanString;

            var topListItem = MarkChartAreaInList(LogTemperatureEvents,
                                                  _temperatureChartDataModel.ChartStartTimestamp,
                                                  _temperatureChartDataModel.ChartEndTimestamp);
            // Passing scrollList true from the commands scrolls the first in-window row to the
            // top; a selection passes false so the list stays where the user tapped.
            NavigationUpdate(_temperatureChartDataModel, scrollList, topListItem);
        }

        public ListItemViewModelBase SelectedTemperatureEvent
        {
            get => _selectedTemperatureEvent;
            set
            {
                // Stored without SetProperty, so selecting a row raises no change notification.
                _selectedTemperatureEvent = value;
                if (_selectedTemperatureEvent == null) return;

                var gotoDateTime = _selectedTemperatureEvent.DateTime;

                // Moves the chart window to the selected event's timestamp; a null selection
                // returns earlier and leaves the chart unchanged.
                _temperatureChartDataModel.ChartGotoTimestamp(gotoDateTime);
                RefreshChart(false);
            }
        }

        /// <summary>
        /// Each command changes the chart model first and then redraws; the model decides how far
        /// to step or zoom.
        /// </summary>
        protected override void ChartTimespanPrevExecute()
        {
            _temperatureChartDataModel.ChartTimespanPrevExecute();
            RefreshChart();
        }

        protected override void ChartTimespanZoomOutExecute()
        {
            _temperatureChartDataModel.ChartTimespanZoomOutExecute();
            RefreshChart();
        }

        protected override void ChartTimespanZoomInExecute()
        {
            _temperatureChartDataModel.ChartTimespanZoomInExecute();
            RefreshChart();
        }

        protected override void ChartTimespanNextExecute()
        {
            _temperatureChartDataModel.ChartTimespanNextExecute();
            RefreshChart();
        }
    }
}
