/*
 * Builds the JSON configuration for a line chart that shows the X, Y and Z shock series together
 * on one y axis, each in a fixed color. Labels come from the x values of dataX. The y axis takes
 * its minimum, maximum and step size from dataX alone, so the Y and Z series are drawn against X's
 * samples and range. The result is serialized with Newtonsoft.Json.
 */
using Newtonsoft.Json;
using Language;
using System.Collections.Generic;
using System.Linq;
using EldaDor.Models;
using DataModel;

namespace EldaDor.Services
{
    internal class HtmlChartShockDetails
    {
        private const string YAxisId = "y-axis";
        private readonly string _colorLine;
        private readonly string _colorFont;
        private readonly double _lineWidth;

        //---------------------------------------------------------------------------------
        // Line color
        //---------------------------------------------------------------------------------
        private const string ColorX = "#009FE5FF";
        private const string ColorY = "#A9C500FF";
        private const string ColorZ = "#004985FF";

        internal HtmlChartShockDetails(string colorLine, string colorFont, double lineWidth)
        {
            _colorLine = colorLine;
            _colorFont = colorFont;
            _lineWidth = lineWidth;
        }

        /// <summary>
        /// The bottom padding of 45 differs from the shock chart's zero. Values in dataY or dataZ
        /// that lie outside dataX's MinY to MaxY do not widen the axis.
        /// </summary>
        internal string GetChartConfig(ChartData dataX, ChartData dataY, ChartData dataZ)
        {
            var chart = new
            {
                data = GetChartData(dataX, dataY, dataZ),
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
                            bottom = 45,
                            right = 0,
                            top = 0
                        }
                    },
                    scales = new
                    {
                        xAxes = new object[] { HtmlChartHelper.GetXAxis(_colorFont, $"{Strings.TimeInMilliseconds}") },
                        yAxes = new object[]
                        {
                            HtmlChartHelper.GetYAxis(YAxisId, "left", $"{Strings.ShockInG}", _colorLine, dataX.MinY,
                                dataX.MaxY, dataX.StepSize)
                        }
                    }
                }
            };
            return JsonConvert.SerializeObject(chart);
        }

        private object GetChartData(ChartData dataX, ChartData dataY, ChartData dataZ)
        {
            // The dataset order X, Y, Z matches the colors ColorX, ColorY and ColorZ.
            var datasets = new List<object> { GetDataSet(dataX.Items, ColorX), GetDataSet(dataY.Items, ColorY), GetDataSet(dataZ.Items, ColorZ) };
            return new
            {
                labels = GetLabels(dataX.Items),
                datasets = datasets.ToArray()
            };
        }

        private object GetDataSet(ChartItem[] chartData, string color)
        {
            // Lines are unfilled with a point radius of 1, and points use the line color, so each
            // series is one color throughout.
            return new
            {
                type = "line",
                yAxisID = YAxisId,
                borderColor = color,
                borderWidth = _lineWidth,
                pointRadius = 1.0,
                pointBorderColor = color,
                fill = false,
                overlayOffset = 0,
                data = chartData
            };
        }

        /// <summary>
        /// Boxing each x into object lets Newtonsoft.Json write it with its runtime type. There is
        /// one label per X sample, so an empty dataX gives no labels.
        /// </summary>
        private static object[] GetLabels(IEnumerable<ChartItem> chartData)
        {
            return chartData.Select(item => item.x).Cast<object>().ToArray();
        }
    }
}
