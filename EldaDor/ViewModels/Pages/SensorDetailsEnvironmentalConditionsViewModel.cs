/*
 * Shows a sensor's environmental log as a list next to an HTML chart of temperature and humidity,
 * moving both series through time together. Initialize builds one ChartDataModel per series and
 * renders the chart. The navigation overrides and the list selection move both models the same way
 * and then call RefreshChart. The temperature model alone supplies the visible time range for the
 * chart, for marking list items and for the navigation state, so the humidity model has to be
 * moved in step with it.
 */
using EldaDor.Models;
using EldaDor.Services;
using EldaDor.ViewModels.Items;
using System;
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using Logging;

namespace EldaDor.ViewModels.Pages
{
    public class SensorDetailsEnvironmentalConditionsViewModel : SensorDetailsItemsViewModelBase
    {
        #region Fields

        private ChartDataModel _humidityChartDataModel;
        private ChartDataModel _temperatureChartDataModel;

        private ObservableCollection<ListItemViewModelBase> _logEnvironmentalConditions;
        private ListItemViewModelBase _selectedEnvironmentalCondition;

        #endregion

        #region Constructors

        public SensorDetailsEnvironmentalConditionsViewModel(SensorDetailsModel sensorDetails) : base(sensorDetails)
        {
            this.LogInfo();
        }

        #endregion

        #region Properties

        /// <summary>
        /// Must run before any navigation or selection, as the chart models are created only here.
        /// </summary>
        public void Initialize()
        {
            IsBusy = true;

            LogEnvironmentalConditions = new ObservableCollection<ListItemViewModelBase>(SensorDetails.GetLogEnvironmentalConditionVms());
            _temperatureChartDataModel = new ChartDataModel(SensorDetails.GetChartDataEnvironmentalConditionTemperature());
            _humidityChartDataModel = new ChartDataModel(SensorDetails.GetChartDataEnvironmentalConditionHumidity());
            RefreshChart(true);

            IsBusy = false;
        }

        public ObservableCollection<ListItemViewModelBase> LogEnvironmentalConditions
        {
            get => _logEnvironmentalConditions;
            set => SetProperty(ref _logEnvironmentalConditions, value);
        }

        /// <summary>
        /// Renders the chart with the temperature bounds and the humidity upper bound, marks list
        /// items inside the temperature range, and passes the item returned by MarkChartAreaInList
        /// to NavigationUpdate along with scrollList.
        /// </summary>
        private void RefreshChart(bool scrollList = true)
        {
            ChartAsHtmlString = HtmlChartService.BuildEnvironmentalConditionChart(
                _temperatureChartDataModel.ChartStartTimestamp, _temperatureChartDataModel.ChartEndTimestamp, _temperatureChartDataModel.ChartData,
                SensorDetails.TemperatureLowerBound, SensorDetails.TemperatureUpperBound, _humidityChartDataModel.ChartData, SensorDetails.HumidityUpperBound);

            var selected = MarkChartAreaInList(LogEnvironmentalConditions,
                _temperatureChartDataModel.ChartStartTimestamp, _temperatureChartDataModel.ChartEndTimestamp);

            NavigationUpdate(_temperatureChartDataModel, scrollList, selected);
        }

        public ListItemViewModelBase SelectedEnvironmentalCondition
        {
            get => _selectedEnvironmentalCondition;
            set
            {
                // The field is assigned directly, without SetProperty; a null selection leaves the
                // chart untouched.
                _selectedEnvironmentalCondition = value;
                if (_selectedEnvironmentalCondition == null)
                {
                    return;
                }

                var gotoDate = _selectedEnvironmentalCondition.DateTime;
                _temperatureChartDataModel.ChartGotoTimestamp(gotoDate);
                _humidityChartDataModel.ChartGotoTimestamp(gotoDate);

                // Passes false for scrollList, unlike the navigation commands, which use the
                // default true.
                RefreshChart(false);
            }
        }

        #endregion

        #region Chart Navigation

        /// <summary>
        /// Each navigation step moves temperature first, then humidity, before redrawing.
        /// </summary>
        protected override void ChartTimespanPrevExecute()
        {
            _temperatureChartDataModel.ChartTimespanPrevExecute();
            _humidityChartDataModel.ChartTimespanPrevExecute();
            RefreshChart();
        }

        protected override void ChartTimespanZoomOutExecute()
        {
            _temperatureChartDataModel.ChartTimespanZoomOutExecute();
            _humidityChartDataModel.ChartTimespanZoomOutExecute();
            RefreshChart();
        }

        protected override void ChartTimespanZoomInExecute()
        {
            _temperatureChartDataModel.ChartTimespanZoomInExecute();
            _humidityChartDataModel.ChartTimespanZoomInExecute();
            RefreshChart();
        }

        protected override void ChartTimespanNextExecute()
        {
            _temperatureChartDataModel.ChartTimespanNextExecute();
            _humidityChartDataModel.ChartTimespanNextExecute();
            RefreshChart();
        }
        #endregion
    }
}
