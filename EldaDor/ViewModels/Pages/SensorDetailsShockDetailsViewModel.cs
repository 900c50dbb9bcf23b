/*
 * Shows the logged shock details as a list and draws an HTML chart of the three axis data series
 * for whichever entry is selected. Initialize loads the entries from the sensor details and
 * selects the first one, which triggers the chart build. It also picks the header and info labels
 * by the sensor's EN 60721 classification.
 */
using System.Collections.ObjectModel;
using System.Linq;

using EldaDor.Interfaces;
using EldaDor.Services;
using EldaDor.ViewModels.Items;
using EldaDor.Models;

using Language;
using DataModel.Enums;

using Logging;

#nullable disable

namespace EldaDor.ViewModels.Pages
{
    public class SensorDetailsShockDetailsViewModel : CommonViewModel
    {
        private ObservableCollection<ShockDetailViewModel> _logShockDetails;
        private ShockDetailViewModel _selectedShockDetails;
        private readonly SensorDetailsModel _sensorDetails;
        private readonly IHtmlChartService _htmlChartService;

        private string _chartAsHtmlString;
        /// <summary>
        /// Row height is the sum of the chart height and the navigation height from
        /// HtmlChartHelper.
        /// </summary>
        public double ChartRowHeight => HtmlChartHelper.ChartHeight + HtmlChartHelper.NavigationHeight;
        public double ChartHeight => HtmlChartHelper.ChartHeight;
        public double ChartWidth => HtmlChartHelper.ChartWidth;

        public string ChartAsHtmlString
        {
            get => _chartAsHtmlString ?? string.Empty;
            set => SetProperty(ref _chartAsHtmlString, value);
        }

        public ObservableCollection<ShockDetailViewModel> LogShockDetails
        {
            get => _logShockDetails;
            set => SetProperty(ref _logShockDetails, value);
        }

        public ShockDetailViewModel SelectedShockDetails
        {
            get => _selectedShockDetails;
            set
            {
                SetProperty(ref _selectedShockDetails, value);
                // Clearing the selection leaves the last chart in place; only a non-null entry
                // rebuilds it from its X, Y and Z data.
                if (_selectedShockDetails == null) return;

                ChartAsHtmlString =
                    _htmlChartService.BuildShockDetailsChart(_selectedShockDetails.ChartDataX,
                                                             _selectedShockDetails.ChartDataY,
                                                             _selectedShockDetails.ChartDataZ);
            }
        }

        private string _shockValueHeader;
        public string ShockValueHeader
        {
            get => _shockValueHeader;
            set => SetProperty(ref _shockValueHeader, value);
        }

        private string _shockValueInfo;
        public string ShockValueInfo
        {
            get => _shockValueInfo;
            set => SetProperty(ref _shockValueInfo, value);
        }

        public SensorDetailsShockDetailsViewModel(SensorDetailsModel sensorDetails)
        {
            this.LogInfo("SensorDetailsShockDetailsViewModel()");
            _sensorDetails = sensorDetails;
            _htmlChartService = App.GetService<IHtmlChartService>();
        }

        /// <summary>
        /// Must run before the page is used: until then LogShockDetails is null and no chart is
        /// built.
        /// </summary>
        public void Initialize()
        {
            IsBusy = true;

            LogShockDetails = new ObservableCollection<ShockDetailViewModel>(_sensorDetails.GetLogShockDetailVms());
            // Setting the property rather than the field runs the setter, so the first entry's
            // chart is built here; an empty list gives null and the chart stays an empty string.
            SelectedShockDetails = LogShockDetails.FirstOrDefault();

            // Sensors without an EN 60721 classification get shock intensity labels; any
            // classified sensor gets vibration intensity labels.
            if (_sensorDetails.EN60721Classification == EN60721Class.ClassificationNone)
            {
                ShockValueHeader = Strings.ShockIntensity;
                ShockValueInfo = Strings.ShockIntensityInfo;
            }
            else
            {
                ShockValueHeader = Strings.VibrationIntensity;
                ShockValueInfo = Strings.VibrationIntensityInfo;
            }

            IsBusy = false;
        }
    }
}
