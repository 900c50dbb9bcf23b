/*
 * Turns one sensor record into display-ready text, colors and view-model lists for a sensor
 * details screen. The record-taking constructor computes the formatted strings once, while the
 * remaining properties and the helper methods read the stored record on each call. Most properties
 * return a neutral default when no record is stored, so an instance made by the parameterless
 * constructor or from a null record shows empty values. Event lists come back newest first, while
 * chart series keep the record's own order.
 */
using System.Collections.Generic;
using System.Linq;
using DataModel;
using DataModel.Enums;
using DataModel.Extension;
using DataModel.Json;
using EldaDor.Interfaces;
using EldaDor.ViewModels.Items;
using Language;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace EldaDor.Models
{
    public class SensorDetailsModel
    {
        /// <summary>
        /// Set only by the record-taking constructor and never replaced, so every derived property
        /// reflects the same record.
        /// </summary>
        private readonly GlogSensorModel _glogSensorModel;

        /// <summary>
        /// Computed strings start empty and are filled only by the record-taking constructor, so
        /// any branch that skips one leaves it blank.
        /// </summary>
        public string EventStatusText { get; } = string.Empty;
        public string BatteryCapacity { get; } = string.Empty;
        public string Recording { get; } = string.Empty;
        public string Start { get; } = string.Empty;
        public Color StartColor { get; } = Color.Default;
        public string Stop { get; } = string.Empty;
        public Color StopColor { get; } = Color.Default;
        public string Read { get; } = string.Empty;
        public string AccelerationThreshold { get; } = string.Empty;
        public string MinimumShockDuration { get; } = string.Empty;
        public string DataRate { get; } = string.Empty;
        public string TemperatureRange { get; } = string.Empty;
        /// <summary>
        /// The only settable member; the constructor never writes it, so it holds whatever the
        /// caller assigns.
        /// </summary>
        public string EnteredPin { get; set; } = string.Empty;
        public string HumidityRangeUpper { get; } = string.Empty;
        public string ClimateLoggingInterval { get; } = string.Empty;
        public string ActivityEventInterval { get; } = string.Empty;
        public string BleCommunicationStatus { get; } = string.Empty;
        
        /// <summary>
        /// Leaves the record null, so the string properties stay empty and the record-backed
        /// properties fall back to their defaults.
        /// </summary>
        public SensorDetailsModel() { }

        /// <summary>
        /// Sets the details from the given record and textBuilder
        /// </summary>
        public SensorDetailsModel(GlogSensorModel glogSensorModel, ITextBuilder textBuilder, IColorResources<Color> appColor)
        {
            // A null record leaves every computed string empty and both colors at Color.Default.
            if (glogSensorModel is null) { return; }

            // Must be stored before any other step, because EventStatusText and
            // ActivityDurationString read the record through the event properties.
            _glogSensorModel = glogSensorModel;
            
            EventStatusText = EventStatusConverter.ToText(HasShockEvents, HasTemperatureEvents, HasHumidityEvents);
            // A null textBuilder is allowed and only blanks the strings it would format; appColor
            // is used without such a check.
            BatteryCapacity = textBuilder != null ? textBuilder.BatteryStatus(_glogSensorModel.UsedCapacity) : string.Empty;
            Recording = textBuilder != null ? textBuilder.RecordStatus(_glogSensorModel.PowerDown) : string.Empty;

            Start                       = _glogSensorModel.GetDisplayedStartTimestamp().ToLocalTimeCurrentCultureString();
            // Grayed-out timestamps get the light gray color and all others the blue one; the stop
            // color follows the same rule.
            StartColor                  = _glogSensorModel.IsStartTimestampGrayedOut() ? appColor.CommonLightGrayColor : appColor.CommonBlueColor;
            Stop                        = _glogSensorModel.GetDisplayedStopTimestamp().ToLocalTimeCurrentCultureString();
            StopColor                   = _glogSensorModel.IsStopTimestampGrayedOut() ? appColor.CommonLightGrayColor : appColor.CommonBlueColor;
            Read                        = _glogSensorModel.Timestamp.ToLocalTimeCurrentCultureString();
            // Raw record values get a unit suffix, for example a threshold of 5 becomes "5 g".
            AccelerationThreshold       = $"{_glogSensorModel.ShockThreshold} g";
            MinimumShockDuration        = $"{_glogSensorModel.ShockDuration} ms";
            DataRate                    = $"{_glogSensorModel.ShockDatarate} Hz";
            ActivityEventInterval       = ActivityDurationString();
            TemperatureRange            = textBuilder != null ? textBuilder.TemperatureRange(_glogSensorModel.TemperatureActive, _glogSensorModel.TemperatureRangeLower, _glogSensorModel.TemperatureRangeUpper) : string.Empty;
            // Humidity range and climate interval are filled only for sensors with the climate
            // feature and stay empty otherwise.
            if (_glogSensorModel.SupportsClimateFeature)
            {
                HumidityRangeUpper      = textBuilder != null ? textBuilder.HumidityRange(_glogSensorModel.HumidityActive, _glogSensorModel.HumidityRangeUpper) : string.Empty;
                // Shows the interval in minutes when temperature or humidity logging is active,
                // for example 15 becomes "15 min", and "-" when neither is.
                ClimateLoggingInterval  = (_glogSensorModel.TemperatureActive || _glogSensorModel.HumidityActive)
                                        ? $"{_glogSensorModel.ClimateLoggingInterval} min"
                                        : "-";
            }
            // Without extended configuration data the BLE status stays an empty string rather than
            // showing enabled or disabled.
            if (_glogSensorModel.HasExtendedConfigData)
            {
                BleCommunicationStatus = _glogSensorModel.BleCommunicationIsActive ? Strings.Enabled : Strings.Disabled;
            }
        }

        #region add new Properties that shouldn't have to be parsed to a model

        /// <summary>
        /// Picks hours or days from the stored duration: 1 to 23 is shown as hours, above 23 as the
        /// value divided by 24 (48 becomes 2 days), and zero or negative as disabled.
        /// </summary>
        string ActivityDurationString()
        {
            var activeHours = _glogSensorModel.ActivityDuration;
            if (activeHours <= 23 && activeHours > 0)
            {
                return $"{_glogSensorModel.ActivityDuration} {Strings.HourHours}";
            }
            else if (activeHours > 23)
            {
                return $"{_glogSensorModel.ActivityDuration / 24} {Strings.DayDays}";
            }
            else
            {
                return Strings.Disabled;
            }
        }
        
        /// <summary>
        /// Each pass-through property uses the null-conditional read, so a missing record gives
        /// empty strings, false, zero or the Unknown/None enum value.
        /// </summary>
        public string GuidD => _glogSensorModel?.GuidD ?? string.Empty;
        public SensorType SensorType => _glogSensorModel?.SensorType ?? SensorType.Unknown;
        /// <summary>
        /// True only when all three of the shock, temperature and humidity flags are false.
        /// </summary>
        public bool HasNoEvents => !HasShockEvents && !HasTemperatureEvents && !HasHumidityEvents;
        public bool HasShockEvents => _glogSensorModel?.HasShockEvents ?? false;
        public int ShockEventsCount => _glogSensorModel?.LogfileShockEventsCount ?? 0;
        public bool HasShockDetails => _glogSensorModel?.HasShockEventDetails ?? false;
        
        public int ShockDetailsCount => _glogSensorModel?.ShockEventDetailsCount ?? 0;
        public bool HasActivityEvents => _glogSensorModel?.HasAliveEvents ?? false;
        public bool HasTemperatureEvents => _glogSensorModel?.HasTemperatureEvents ?? false;
        public bool HasRotationalSpeedEvents => false; // the sensor data holds no rotational speed events
        public int TemperatureEventsCount => _glogSensorModel?.LogfileTemperatureEventsCount ?? 0;
        public bool HasHumidityEvents => _glogSensorModel?.HasHumidityEvents ?? false;
        public int HumidityEventsCount => _glogSensorModel?.LogfileHumidityEventsCount ?? 0;
        public bool HasEnvironmentalConditions => _glogSensorModel?.HasEnvironmentalConditions ?? false;
        public bool BleCommunicationIsActive => _glogSensorModel?.BleCommunicationIsActive ?? false;
        
        public string SensorId => _glogSensorModel?.SensorId ?? string.Empty;
        public string Usage => _glogSensorModel?.ShipmentText ?? string.Empty;
        public string ProfileName => _glogSensorModel?.ProfileName ?? string.Empty;
        public bool IsShockActive => _glogSensorModel?.IsShockActive ?? false;

        /// <summary>
        /// Converts the stored classification to text through ToText; with no record the result is
        /// an empty string.
        /// </summary>
        public string EN60721ClassificationAsText => _glogSensorModel?.EN60721Classification.ToText() ?? string.Empty;
        public EN60721Class EN60721Classification => _glogSensorModel?.EN60721Classification ?? EN60721Class.ClassificationNone;
        public bool EN60721ClassExceeded => _glogSensorModel?.EN60721ClassExceeded ?? false;
        public int EN60721ClassCount => _glogSensorModel?.CountEN60721ClassExceeded ?? 0;

        public string DisplayPin => _glogSensorModel?.DisplayPin ?? string.Empty;
        public string StopPin => _glogSensorModel?.StopPin ?? string.Empty;
        
        public bool SupportsClimateFeature => _glogSensorModel?.SupportsClimateFeature ?? false;

        public bool HasExtendedConfigData => _glogSensorModel?.HasExtendedConfigData ?? false;
        
        #endregion

        #region event item helpers
        /// <summary>
        /// With no record the null-conditional chain returns null rather than an empty sequence;
        /// otherwise events are sorted newest first and copied into a list, each carrying the
        /// record's shock threshold.
        /// </summary>
        public IEnumerable<ShockEventViewModel> GetLogShockEventVms()
        {
            return _glogSensorModel?.LogfileShock
                .OrderByDescending(eventItem => eventItem.timeStamp)
                .Select(eventItem => new ShockEventViewModel(eventItem.timeStamp, eventItem.x, eventItem.y, eventItem.z, _glogSensorModel.ShockThreshold))
                .ToList();
        }

        /// <summary>
        /// Keeps the record's detail order and passes the record's 16-limit flag to each detail
        /// view model; returns null when there is no record.
        /// </summary>
        public IEnumerable<ShockDetailViewModel> GetLogShockDetailVms()
        {
            return _glogSensorModel?.ShockEventDetailsList
                .Select(eventDetails => new ShockDetailViewModel(eventDetails, _glogSensorModel.LimitShockValuesTo16))
                .ToList();
        }

        /// <summary>
        /// Same shape as the shock list: newest first, materialized, null without a record.
        /// </summary>
        public IEnumerable<ActivityEventViewModel> GetLogActivityEventVms()
        {
            return _glogSensorModel?.LogfileAlive
                .OrderByDescending(eventItem => eventItem.timeStamp)
                .Select(eventItem => new ActivityEventViewModel(eventItem.timeStamp, eventItem.x, eventItem.y, eventItem.z))
                .ToList();
        }

        public IEnumerable<TemperatureEventViewModel> GetLogTemperatureEventVms()
        {
            return _glogSensorModel?.LogfileTemperatureEvents
                .OrderByDescending(eventItem => eventItem.timeStamp)
                .Select(eventItem => new TemperatureEventViewModel(eventItem.timeStamp, eventItem.type, eventItem.temperature, eventItem.peak))
                .ToList();
        }

        /// <summary>
        /// Each condition item receives the record's current temperature and humidity limits and
        /// active flags together with its own measured values, newest first.
        /// </summary>
        public IEnumerable<EnvironmentalConditionViewModel> GetLogEnvironmentalConditionVms()
        {
            return _glogSensorModel?.LogfileEnvironmentalConditions
                .OrderByDescending(eventItem => eventItem.timeStamp)
                .Select(eventItem => new EnvironmentalConditionViewModel(
                        eventItem.timeStamp, 
                        eventItem.temperature, 
                        _glogSensorModel.TemperatureActive,
                        _glogSensorModel.TemperatureRangeLower,
                        _glogSensorModel.TemperatureRangeUpper,
                        eventItem.humidity, 
                        _glogSensorModel.HumidityActive, 
                        _glogSensorModel.HumidityRangeUpper))
                .ToList();
        }

        /// <summary>
        /// Unlike the list helpers, always returns a list, empty when there is no record or no
        /// shock log, and keeps the log order instead of sorting.
        /// </summary>
        public List<ChartItem> GetChartDataShockEvents()
        {
            var logdata = _glogSensorModel?.LogfileShock?.ToList();
            var chartdata = new List<ChartItem>();

            if (logdata != null)
            {
                chartdata.AddRange(logdata.Select(eventItem =>
                {
                    double       unscaledX = eventItem.x;
                    double       unscaledY = eventItem.y;
                    double       unscaledZ = eventItem.z;
                    // Chart value is the vector length of the three axes, for example x=3, y=4,
                    // z=0 gives 5, rounded to two decimals.
                    var unscaledMagnitude  = System.Math.Sqrt(unscaledX * unscaledX + unscaledY * unscaledY + unscaledZ * unscaledZ);
                    
                    return new ChartItem(eventItem.timeStamp, System.Math.Round(unscaledMagnitude, 2));
                }));
            }
            return chartdata;
        }

        /// <summary>
        /// Plots each temperature event's value at its timestamp; empty list when there is no
        /// record or log.
        /// </summary>
        public List<ChartItem> GetChartDataTemperatureEvents()
        {
            var logdata = _glogSensorModel?.LogfileTemperatureEvents?.ToList();
            var chartdata = new List<ChartItem>();

            if (logdata != null)
            {
                chartdata.AddRange(logdata.Select(item => new ChartItem(item.timeStamp, item.temperature)));
            }
            return chartdata;
        }

        /// <summary>
        /// The bound is null while temperature monitoring is inactive, so a chart can tell "no
        /// limit" from a real value.
        /// </summary>
        public double? TemperatureLowerBound =>
            _glogSensorModel.TemperatureActive ? (double?)_glogSensorModel.TemperatureRangeLower : null;

        public double? TemperatureUpperBound =>
            _glogSensorModel.TemperatureActive ? (double?)_glogSensorModel.TemperatureRangeUpper : null;

        /// <summary>
        /// Builds the temperature series from the environmental-condition log in log order; the
        /// humidity series below reads the same log.
        /// </summary>
        public List<ChartItem> GetChartDataEnvironmentalConditionTemperature()
        {
            var logData = _glogSensorModel?.LogfileEnvironmentalConditions?.ToList();
            var chartData = new List<ChartItem>();

            if (logData != null)
            {
                chartData.AddRange(logData.Select(item => new ChartItem(item.timeStamp, item.temperature)));
            }
            return chartData;
        }
        
        /// <summary>
        /// Only an upper humidity bound exists; null while humidity monitoring is inactive.
        /// </summary>
        public double? HumidityUpperBound =>
            _glogSensorModel.HumidityActive ? (double?)_glogSensorModel.HumidityRangeUpper : null;

        public List<ChartItem> GetChartDataEnvironmentalConditionHumidity()
        {
            var logData = _glogSensorModel?.LogfileEnvironmentalConditions?.ToList();
            var chartData = new List<ChartItem>();

            if (logData != null)
            {
                chartData.AddRange(logData.Select(item => new ChartItem(item.timeStamp, item.humidity)));
            }
            return chartData;
        }

        #endregion
    }
}
