/*
 * Builds the Chart.js configuration, serialized to JSON, for a time chart with temperature on a
 * left axis and humidity on a right axis. GetChartConfig derives axis ranges from the data and
 * thresholds through the HtmlChartHelper bound extensions. GetChartData then assembles the
 * datasets: an invisible full-width line, dashed threshold lines and the two series. Each series
 * gets per-point radius and color arrays that show a dot only where a value crosses a threshold.
 * Colors, line width and point radius are set in the constructor and fixed for the instance.
 */
using System;
using System.Collections.Generic;
using EldaDor.Models;
using Newtonsoft.Json;

namespace EldaDor.Services
{
    internal class HtmlChartEnvironmentalCondition
    {
        /// <summary>
        /// These ids link datasets to axes, so the strings used in each yAxisID and passed to
        /// GetYAxis must stay identical.
        /// </summary>
        private const string YAxisTemperatureId = "y-axis-temperature";
        private const string YAxisHumidityId = "y-axis-humidity";

        /// <summary>
        /// _colorLine is the temperature series and axis color and the color of in-range points of
        /// both series; _colorInvisible is used only for the full-width line at value 100.
        /// </summary>
        private readonly string _colorLine;
        private readonly string _colorFont;
        private readonly string _colorInvisible;
        /// <summary>
        /// Red marks temperatures above the upper threshold and blue those below the lower one;
        /// green is the humidity series, its axis, its threshold line and its over-threshold
        /// points.
        /// </summary>
        private readonly string _colorRed;
        private readonly string _colorBlue;
        private readonly string _colorGreen;
        /// <summary>
        /// _pointRadius is the dot size for out-of-range points; in-range points get radius 0.
        /// </summary>
        private readonly double _lineWidth;
        private readonly double _pointRadius;

        internal HtmlChartEnvironmentalCondition(string colorLine, string colorFont, string colorInvisible, string colorRed, string colorBlue, string colorGreen, double lineWidth, double pointRadius)
        {
            _colorLine = colorLine;
            _colorFont = colorFont;
            _colorInvisible = colorInvisible;
            _colorRed = colorRed;
            _colorBlue = colorBlue;
            _colorGreen = colorGreen;
            _lineWidth = lineWidth;
            _pointRadius = pointRadius;
        }

        /// <summary>
        /// Axis ranges come from the series extremes, widened to include each threshold and rounded
        /// to the tick step. For example, temperatures from 17.3 to 26.2 with thresholds 18 and 25
        /// give an axis from 16 to 28.
        /// </summary>
        internal string GetChartConfig(DateTime timestampChartBegin, DateTime timestampChartEnd
                                     , ChartData dataTemperature, double? temperatureLower, double? temperatureUpper
                                     , ChartData dataHumidity, double? humidityUpper)
        {
            var boundTempMin = dataTemperature.LowerBound(temperatureLower);
            var boundTempMax = dataTemperature.UpperBound(temperatureUpper);

            var boundHumidityMin = dataHumidity.LowerBound(humidityUpper);
            var boundHumidityMax = dataHumidity.UpperBound(humidityUpper);

            var annotationYAxes = new List<object>();

            // An axis is added only when both of its bounds were computed, so yAxes can hold zero,
            // one or two entries.
            if (boundTempMin != null && boundTempMax != null)
            {
                annotationYAxes.Add(HtmlChartHelper.GetYAxis(YAxisTemperatureId
                                                           , "left"
                                                           , Language.Strings.TemperatureInDegreeCelsius
                                                           , _colorLine
                                                           , boundTempMin.Value
                                                           , boundTempMax.Value));
            }

            if (boundHumidityMin != null && boundHumidityMax != null)
            {
                annotationYAxes.Add(HtmlChartHelper.GetYAxis(YAxisHumidityId
                                                           , "right"
                                                           , Language.Strings.HumidityInPercent
                                                           , _colorGreen
                                                           , boundHumidityMin.Value
                                                           , boundHumidityMax.Value));
            }

            // Animation is switched off and the legend hidden; the single x-axis is the hidden
            // time axis whose parser matches the labels from GetLabels.
            return JsonConvert.SerializeObject(new
                                               {
                                                   data = GetChartData(timestampChartBegin
                                                                     , timestampChartEnd
                                                                     , dataTemperature.Items
                                                                     , temperatureLower
                                                                     , temperatureUpper
                                                                     , dataHumidity.Items
                                                                     , humidityUpper),
                                                   options = new
                                                   {
                                                       responsive                  = true,
                                                       animation                   = new { duration = 0 },
                                                       legend                      = new { display = false },
                                                       scales                      = new
                                                                                     {
                                                                                         xAxes = new object[] { HtmlChartHelper.GetXAxisTime(_colorFont) },
                                                                                         yAxes = annotationYAxes.ToArray()
                                                                                     }
                                                   }
                                               });
        }

        /// <summary>
        /// Dataset order is fixed: the invisible line, the humidity threshold, the upper and lower
        /// temperature thresholds, then the humidity and temperature series.
        /// </summary>
        private object GetChartData(DateTime timestampChartBegin, DateTime timestampChartEnd,
                                    ChartItem[] dataTemperature, double? temperatureLower, double? temperatureUpper,
                                    ChartItem[] dataHumidity, double? humidityUpper)
        {
            // The first dataset runs across the whole begin-to-end window on the temperature axis
            // at value 100 in the invisible color, so one dataset always spans the full range,
            // even with no thresholds set.
            var dataSets = new List<object>
            {
                HtmlChartHelper.GetDashLine(YAxisTemperatureId, timestampChartBegin, timestampChartEnd, 100, _colorInvisible)
            };

            // One twentieth of the window, for example 1 day for a 20-day window. The humidity
            // threshold line starts this much after the beginning and the temperature lines end
            // this much before the end, so lines on the two axes are offset.
            var timeSpan = new TimeSpan((timestampChartEnd.Ticks - timestampChartBegin.Ticks) / 20);

            if (humidityUpper != null)
            {
                dataSets.Add(HtmlChartHelper.GetDashLine(YAxisHumidityId, timestampChartBegin + timeSpan, timestampChartEnd, humidityUpper.Value, _colorGreen));
            }

            if (temperatureUpper != null)
            {
                dataSets.Add(HtmlChartHelper.GetDashLine(YAxisTemperatureId, timestampChartBegin, timestampChartEnd - timeSpan, temperatureUpper.Value, _colorRed));
            }
            
            if (temperatureLower != null)
            {
                dataSets.Add(HtmlChartHelper.GetDashLine(YAxisTemperatureId, timestampChartBegin, timestampChartEnd - timeSpan, temperatureLower.Value, _colorBlue));
            }

            dataSets.Add(GetHumidityDataSet(dataHumidity, humidityUpper));
            dataSets.Add(GetTemperatureDataSet(dataTemperature, temperatureLower, temperatureUpper));

            // Labels are one per day and supply the ticks of the time axis.
            return new
            {
                labels   = HtmlChartHelper.GetLabels(timestampChartBegin, timestampChartEnd),
                datasets = dataSets.ToArray()
            };
        }

        /// <summary>
        /// The radius and color arrays are aligned by index with dataHumidity, so they must be
        /// built from the same sequence that is passed as data.
        /// </summary>
        private object GetHumidityDataSet(ChartItem[] dataHumidity, double? humidityUpper)
        {
            var pointColors = GetHumidityPointColors(dataHumidity, humidityUpper);
            var pointRadius = GetHumidityPointRadius(dataHumidity, humidityUpper);

            // pointRadius and pointBackgroundColor are arrays with one entry per point;
            // lineTension 0 draws straight segments and fill false leaves the area under the line
            // empty.
            return new { type            = "line"
                       , yAxisID         = YAxisHumidityId
                       , backgroundColor = _colorGreen
                       , borderWidth     = _lineWidth
                       , pointRadius
                       , pointBackgroundColor = pointColors
                       , fill                 = false
                       , lineTension          = 0
                       , data                 = dataHumidity
                       };
        }

        private object GetTemperatureDataSet(ChartItem[] dataTemperature, double? temperatureLower, double? temperatureUpper)
        {
            var pointRadius = GetTemperaturePointRadius(dataTemperature, temperatureLower, temperatureUpper);
            var pointColors = GetTemperaturePointColors(dataTemperature, temperatureLower, temperatureUpper);

            return new { type            = "line"
                       , yAxisID         = YAxisTemperatureId
                       , backgroundColor = _colorLine
                       , borderWidth     = _lineWidth
                       , pointRadius
                       , pointBackgroundColor = pointColors
                       , fill                 = false
                       , lineTension          = 0
                       , data                 = dataTemperature
                       };
        }

        /// <summary>
        /// Returns one radius per item: _pointRadius when the value is strictly above
        /// humidityUpper, otherwise 0. With a threshold of 60, a value of 60 gets 0 and 60.5 gets a
        /// dot; a null threshold hides every point.
        /// </summary>
        private double[] GetHumidityPointRadius(IEnumerable<ChartItem> dataHumidity, double? humidityUpper)
        {
            var pointRadius = new List<double>();

            foreach (var item in dataHumidity)
            {
                if (humidityUpper != null && item.y > humidityUpper)
                {
                    pointRadius.Add(_pointRadius);
                }
                else
                {
                    pointRadius.Add(0);
                }
            }

            return pointRadius.ToArray();
        }

        /// <summary>
        /// Uses the same test as GetHumidityPointRadius, so a visible dot is green and hidden
        /// points carry _colorLine.
        /// </summary>
        private string[] GetHumidityPointColors(IEnumerable<ChartItem> dataHumidity, double? humidityUpper)
        {
            var pointColor = new List<string>();

            foreach (var item in dataHumidity)
            {
                if (humidityUpper != null && item.y > humidityUpper)
                {
                    pointColor.Add(_colorGreen);
                }
                else
                {
                    pointColor.Add(_colorLine);
                }
            }

            return pointColor.ToArray();
        }

        /// <summary>
        /// The upper threshold is tested first, then the lower, both strictly. With lower 18 and
        /// upper 25, the values 17.9 and 25.1 get a dot, while 18 and 25 do not.
        /// </summary>
        private double[] GetTemperaturePointRadius(IEnumerable<ChartItem> dataTemperature, double? temperatureLower, double? temperatureUpper)
        {
            var pointRadius = new List<double>();

            foreach (var item in dataTemperature)
            {
                if (temperatureUpper != null && item.y > temperatureUpper)
                {
                    pointRadius.Add(_pointRadius);
                }
                else
                {
                    if (temperatureLower != null && item.y < temperatureLower)
                    {
                        pointRadius.Add(_pointRadius);
                    }
                    else
                    {
                        pointRadius.Add(0);
                    }
                }
            }

            return pointRadius.ToArray();
        }

        /// <summary>
        /// Uses the same tests in the same order as GetTemperaturePointRadius: red above the upper
        /// threshold, blue below the lower, _colorLine otherwise; if both match, red wins.
        /// </summary>
        private string[] GetTemperaturePointColors(IEnumerable<ChartItem> dataTemperature, double? temperatureLower, double? temperatureUpper)
        {
            var pointColor = new List<string>();

            foreach (var item in dataTemperature)
            {
                if (temperatureUpper != null && item.y > temperatureUpper)
                {
                    pointColor.Add(_colorRed);
                }
                else
                {
                    if (temperatureLower != null && item.y < temperatureLower)
                    {
                        pointColor.Add(_colorBlue);
                    }
                    else
                    {
                        pointColor.Add(_colorLine);
                    }
                }
            }

            return pointColor.ToArray();
        }
    }
}
