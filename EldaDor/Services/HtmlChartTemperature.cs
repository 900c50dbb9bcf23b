/*
 * Builds the JSON configuration for a temperature chart that marks readings outside a lower and an
 * upper limit. GetConfig requires both limits and sets up two y axes. The left axis runs in
 * degrees from HtmlChartHelper.LowerBound to UpperBound; the right axis uses the same ends passed
 * through Shift with an offset from GetOffsetToZero. GetTemperatureChartData draws the limits as
 * dash lines on the left axis and splits each reading into four stacked bars on the right axis.
 * Only the parts below the lower limit or above the upper limit are visible, in blue and red.
 */
using DataModel;
using Newtonsoft.Json;
using Language;
using System;
using System.Collections.Generic;
using System.Linq;
using EldaDor.Models;

namespace EldaDor.Services
{
    internal class HtmlChartTemperature
    {
        private const string YAxisTemperatureId = "y-axis-temperature";
        private const string YAxisTemperatureZeroBasedId = "y-axis-temperature-zero-based";
        private readonly string _colorLine;
        private readonly string _colorFont;
        private readonly string _colorInvisible;
        private readonly string _colorRed;
        private readonly string _colorBlue;
        private readonly double _lineWidth;
        private readonly double _barThickness;

        internal HtmlChartTemperature(string colorLine, string colorFont, string colorInvisible, string colorRed, string colorBlue, double lineWidth, double barThickness)
        {
            _colorLine = colorLine;
            _colorFont = colorFont;
            _colorInvisible = colorInvisible;
            _colorRed = colorRed;
            _colorBlue = colorBlue;
            _lineWidth = lineWidth;
            _barThickness = barThickness;
        }

        internal string GetConfig(DateTime timestampChartBegin, DateTime timestampChartEnd, ChartData dataTemperature, double? temperatureLower, double? temperatureUpper)
        {
            // Both limits are required; the calling chart service catches this exception and shows
            // its error page.
            if (temperatureLower == null || temperatureUpper == null)
                throw new Exception("No temperature boundary values");

            // The null-forgiving casts throw if a helper returns null, which ends in the same
            // error page.
            var axisBoundaryLower = (double)HtmlChartHelper.LowerBound(dataTemperature, temperatureLower)!;
            var axisBoundaryUpper = (double)HtmlChartHelper.UpperBound(dataTemperature, temperatureUpper)!;
            // The offset comes from the left axis's lower bound. The right-axis ends and every bar
            // value pass through Shift with this same offset.
            var offset = HtmlChartHelper.GetOffsetToZero(axisBoundaryLower);
            var yAxis = new List<object>();

            yAxis.Add(
                HtmlChartHelper.GetYAxis(YAxisTemperatureId, "left", $"{Strings.TemperatureInDegreeCelsius}",
                    _colorLine, axisBoundaryLower, axisBoundaryUpper));
            yAxis.Add(HtmlChartHelper.GetYAxis(YAxisTemperatureZeroBasedId, "right", string.Empty, _colorLine,
                HtmlChartHelper.Shift(offset, axisBoundaryLower),
                HtmlChartHelper.Shift(offset, axisBoundaryUpper)));

            var chart = new
            {
                data = GetTemperatureChartData(timestampChartBegin, timestampChartEnd, dataTemperature.Items, 
                                               (double)temperatureLower, (double)temperatureUpper, offset),
                options = new
                {
                    responsive = true,
                    animation = new
                    {
                        duration = 0
                    },
                    legend = new
                    {
                        display = false
                    },
                    layout = new
                    {
                        padding = new
                        {
                            left = 0,
                            bottom = 50,
                            right = 0,
                            top = 0
                        }
                    },
                    scales = new
                    {
                        xAxes = new object[] { HtmlChartHelper.GetXAxisTime(_colorFont) },
                        yAxes = yAxis.ToArray()
                    }
                }
            };
            return JsonConvert.SerializeObject(chart);
        }

        private object GetTemperatureChartData(DateTime timestampChartBegin, DateTime timestampChartEnd, IEnumerable<ChartItem> dataTemperature, double temperatureLower, double temperatureUpper, double offset)
        {
            var timestampAfterChartEnd = timestampChartEnd + TimeSpan.FromMinutes(10);
            // There are three lines on the left axis, each running ten minutes past the window
            // end: an invisible one at 100, the lower limit in blue and the upper limit in red.
            var datasets = new List<object>
                { HtmlChartHelper.GetDashLine(YAxisTemperatureId, timestampChartBegin, timestampAfterChartEnd, 100, _colorInvisible), 
                  HtmlChartHelper.GetDashLine(YAxisTemperatureId, timestampChartBegin, timestampAfterChartEnd, temperatureLower, _colorBlue),
                  HtmlChartHelper.GetDashLine(YAxisTemperatureId, timestampChartBegin, timestampAfterChartEnd, temperatureUpper, _colorRed),
                };
            // The band height is computed once from the unshifted limits and is the same for every
            // reading.
            var barHeight = HtmlChartHelper.Distance(temperatureLower, temperatureUpper);
            var shiftedTemperatureLower = HtmlChartHelper.Shift(offset, temperatureLower);
            var shiftedTemperatureUpper = HtmlChartHelper.Shift(offset, temperatureUpper);
            var baseData = new List<ChartItem>();
            var belowLowerData = new List<ChartItem>();
            var bandData = new List<ChartItem>();
            var aboveUpperData = new List<ChartItem>();

            // Each reading adds one item with its timestamp to each of the four lists, so the
            // lists stay index-aligned for stacking.
            foreach (var dataItem in dataTemperature.ToList())
            {
                var dataItemValue = HtmlChartHelper.Shift(offset, dataItem.y);
                // Example with a shifted lower limit of 2 and upper limit of 8: a reading of 0
                // gives base 0 and blue 2; a reading of 5 gives base 2 with no blue or red; a
                // reading of 10 gives base 2 and red 2. Base plus blue always equals the shifted
                // lower limit.
                baseData.Add(new ChartItem(dataItem.Timestamp, (dataItemValue < shiftedTemperatureLower ? dataItemValue : shiftedTemperatureLower)));
                belowLowerData.Add(new ChartItem(dataItem.Timestamp, (dataItemValue < shiftedTemperatureLower ? shiftedTemperatureLower - dataItemValue : 0)));
                bandData.Add(new ChartItem(dataItem.Timestamp, barHeight));
                aboveUpperData.Add(new ChartItem(dataItem.Timestamp, (dataItemValue > shiftedTemperatureUpper ? dataItemValue - shiftedTemperatureUpper : 0)));
            }

            // Stack order matters: invisible base, blue excess, invisible band, red excess. The
            // blue part skips its top border and the red part its bottom border; the invisible
            // parts pass false.
            datasets.Add(GetTemperatureDataSet(baseData.ToArray(), _colorInvisible, _colorInvisible, false));
            datasets.Add(GetTemperatureDataSet(belowLowerData.ToArray(), _colorBlue, _colorLine, "top"));
            datasets.Add(GetTemperatureDataSet(bandData.ToArray(), _colorInvisible, _colorInvisible, false));
            datasets.Add(GetTemperatureDataSet(aboveUpperData.ToArray(), _colorRed, _colorLine, "bottom"));

            return new
            {
                labels = HtmlChartHelper.GetLabels(timestampChartBegin, timestampChartEnd),
                datasets = datasets.ToArray()
            };
        }

        /// <summary>
        /// skipBorder is typed object so it can carry either false or a string, and the member
        /// keeps its parameter name as the JSON key. All four datasets share one stack on the
        /// zero-based axis.
        /// </summary>
        private object GetTemperatureDataSet(ChartItem[] dataTemperature, string barFillColor, string barBorderColor, object skipBorder)
        {
            return new
            {
                type = "bar",
                stack = "stacked",
                yAxisID = YAxisTemperatureZeroBasedId,
                barThickness = _barThickness,
                backgroundColor = barFillColor,
                borderColor = barBorderColor,
                borderWidth = _lineWidth,
                skipBorder,
                overlaySeparation = true,
                data = dataTemperature
            };
        }
    }
}
