/*
 * Builds the JSON configuration for a shock bar chart over a time window. GetConfig takes the
 * y-axis top from HtmlChartHelper.UpperBound and builds an anonymous object tree with animation
 * off, no legend and no padding. It serializes that tree with Newtonsoft.Json, whose property
 * names become the configuration keys. GetChartData supplies the labels for the window and two
 * datasets: an invisible dash line first, then the shock bars.
 */
using Newtonsoft.Json;
using Language;
using System;
using System.Collections.Generic;
using EldaDor.Models;

namespace EldaDor.Services
{
    internal class HtmlChartShock
    {
        private const string YAxisShockId = "y-axis-shock";
        private readonly string _colorLine;
        private readonly string _colorFont;
        private readonly string _colorInvisible;
        private readonly string _colorBar;
        private readonly double _lineWidth;
        private readonly double _barThickness;

        internal HtmlChartShock(string colorLine, string colorFont, string colorInvisible, string colorBar, double lineWidth, double barThickness)
        {
            _colorLine = colorLine;
            _colorFont = colorFont;
            _colorInvisible = colorInvisible;
            _colorBar = colorBar;
            _lineWidth = lineWidth;
            _barThickness = barThickness;
        }

        internal string GetConfig(DateTime timestampChartBegin, DateTime timestampChartEnd, ChartData dataShock)
        {
            // UpperBound returns a nullable value; when it is null, .Value throws, and the calling
            // service turns that exception into its error page.
            var upperBound = HtmlChartHelper.UpperBound(dataShock);
            var chart = new
            {
                data = GetChartData(timestampChartBegin, timestampChartEnd, dataShock.Items),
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
                            bottom = 0,
                            right = 0,
                            top = 0
                        }
                    },
                    scales = new
                    {
                        xAxes = new object[]
                            {HtmlChartHelper.GetXAxisTime(_colorFont)},
                        yAxes = new object[]
                        {
                            HtmlChartHelper.GetYAxis(YAxisShockId, "left", $"{Strings.ShockInG} ({Strings.VectorSum})",
                                _colorLine, 0, upperBound!.Value)
                        }
                    }
                }
            };
            return JsonConvert.SerializeObject(chart);
        }

        private object GetChartData(DateTime timestampChartBegin, DateTime timestampChartEnd, ChartItem[] dataShock)
        {
            // The dash line sits at 50 on the shock axis and runs ten minutes past the window end.
            // Drawn in the invisible color, it is not seen.
            var datasets = new List<object>
            {
                HtmlChartHelper.GetDashLine(YAxisShockId, timestampChartBegin,
                    timestampChartEnd + TimeSpan.FromMinutes(10), 50, _colorInvisible),
                GetDataSet(dataShock)
            };
            return new
            {
                labels = HtmlChartHelper.GetLabels(timestampChartBegin, timestampChartEnd),
                datasets = datasets.ToArray()
            };
        }

        private object GetDataSet(ChartItem[] dataShock)
        {
            // The ChartItem array goes into data unchanged, so each item is serialized with its
            // own property names. All bars share one fill color, border color and thickness.
            return new
            {
                type = "bar",
                yAxisID = YAxisShockId,
                backgroundColor = _colorBar,
                borderColor = _colorLine,
                borderWidth = _lineWidth,
                barThickness = _barThickness,
                overlaySeparation = true,
                data = dataShock
            };
        }
    }
}
