/*
 * Shows logged shock events as a list next to a navigable shock chart. Initialize loads the events
 * and builds a ChartDataModel from the chart data. Every later change of window, whether from a
 * navigation command or a selected row, updates that model and calls RefreshChart. RefreshChart
 * rebuilds the HTML, marks which rows fall in the window and updates the navigation state.
 */
using System.Collections.ObjectModel;

using DataModel.Enums;

using EldaDor.Interfaces;
using EldaDor.Models;
using EldaDor.ViewModels.Items;

using Language;

using Logging;

using Xamarin.Forms;

#nullable disable

namespace EldaDor.ViewModels.Pages
{
    public class SensorDetailsShockEventsViewModel : SensorDetailsItemsViewModelBase
    {
        private ChartDataModel _shockChartDataModel;
        private ObservableCollection<ShockEventViewModel> _logShockEvents;
        private ListItemViewModelBase _selectedShockEvent;

        public SensorDetailsShockEventsViewModel(SensorDetailsModel sensorDetails) : base(sensorDetails)
        {
            this.LogInfo("SensorDetailsShockEventsViewModel()");
        }

        /// <summary>
        /// Must run before any command or selection, since those use the chart model created here.
        /// </summary>
        public void Initialize()
        {
            IsBusy = true;

            // The events are assigned first because RefreshChart walks LogShockEvents to mark
            // rows.
            LogShockEvents = new ObservableCollection<ShockEventViewModel>(SensorDetails.GetLogShockEventVms());
            _shockChartDataModel = new ChartDataModel(SensorDetails.GetChartDataShockEvents());

            RefreshChart();

            IsBusy = false;
        }

        public ObservableCollection<ShockEventViewModel> LogShockEvents
        {
            get => _logShockEvents;
            set => SetProperty(ref _logShockEvents, value);
        }

        void RefreshChart(bool scrollList = true)
        {
            ChartAsHtmlString =
                HtmlChartService.BuildShockChart(_shockChartDataModel.ChartStartTimestamp,
                                                 _shockChartDataModel.ChartEndTimestamp,
                                                 _shockChartDataModel.ChartData);
            CurrentTimespan = _shockChartDataModel.ChartCurrentTimespanString;

            var topListItem = MarkChartAreaInList(LogShockEvents,
                                                  _shockChartDataModel.ChartStartTimestamp,
                                                  _shockChartDataModel.ChartEndTimestamp);
            // scrollList is true for navigation commands and false after a row selection, so
            // picking a row does not scroll the list.
            NavigationUpdate(_shockChartDataModel, scrollList, topListItem);
        }

        public ListItemViewModelBase SelectedShockEvent
        {
            get => _selectedShockEvent;
            set
            {
                // Stored without SetProperty, so no change notification is raised for the
                // selection.
                _selectedShockEvent = value;
                if (_selectedShockEvent == null) return;

                var gotoDateTime = _selectedShockEvent.DateTime;

                // Moves the chart window to the selected event's time before redrawing.
                _shockChartDataModel.ChartGotoTimestamp(gotoDateTime);
                RefreshChart(false);
            }
        }

        protected override void ChartTimespanPrevExecute()
        {
            _shockChartDataModel.ChartTimespanPrevExecute();
            RefreshChart();
        }

        protected override void ChartTimespanZoomOutExecute()
        {
            _shockChartDataModel.ChartTimespanZoomOutExecute();
            RefreshChart();
        }

        protected override void ChartTimespanZoomInExecute()
        {
            _shockChartDataModel.ChartTimespanZoomInExecute();
            RefreshChart();
        }

        protected override void ChartTimespanNextExecute()
        {
            _shockChartDataModel.ChartTimespanNextExecute();
            RefreshChart();
        }
    }
}
