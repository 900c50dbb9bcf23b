/*
 * Supplies the HTML pages and Chart.js building blocks used by chart builders such as
 * HtmlChartEnvironmentalCondition. GetChartScript wraps a JSON config into a script that creates
 * the chart on load. GetHtmlWithChartConfig places that script after a canvas whose id it targets,
 * with the Chart.js bundle inlined in the head. The axis, label and dash-line helpers return
 * anonymous objects for JSON serialization. The bound extensions round axis ranges outward to
 * multiples of StepSize, which is also the default tick spacing.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using EldaDor.Models;

namespace EldaDor.Services
{
    static class HtmlChartHelper
    {
        private const int    FontSize = 11;
        private const string FontColor = "#7B909BFF";
        /// <summary>
        /// StepSize is both the default y-axis tick spacing and the rounding unit of LowerBound and
        /// UpperBound, so axis limits fall on tick marks.
        /// </summary>
        private const double StepSize = 4;
        /// <summary>
        /// Used as the point color of dash lines, whose points have radius 0.
        /// </summary>
        private const string ColorBackground = "#7B909B77";

        internal static double NavigationHeight
        {
            get
            {
                return 32; 
            }
        }

        /// <summary>
        /// Takes the smaller display side in density-independent units, so the value is the same in
        /// portrait and landscape; for example, 1080 by 1920 pixels at density 3 gives 360.
        /// </summary>
        internal static double ChartWidth
        {
            get
            {
                return Math.Min(App.DisplayWidth / App.DisplayDensity, App.DisplayHeight / App.DisplayDensity);
            }
        }

        /// <summary>
        /// Fixed aspect ratio: a width of 360 gives a height of 207.
        /// </summary>
        internal static double ChartHeight
        {
            get { return ChartWidth * 0.575; }
        }

        /// <summary>
        /// Both strings go into script elements as they are, so chartConfig must be runnable
        /// script, such as the output of GetChartScript, rather than bare JSON.
        /// </summary>
        internal static string GetHtmlWithChartConfig(string chartJsBundle, string chartConfig)
        {
            var html = new StringBuilder();
            
            html.Append("<html style='width:97%;height:100%;background-color:#F7F8F9;'>");
            html.Append("<head>");
            html.Append("<meta name='viewport' content='width=device-width,initial-scale=1,maximum-scale=1'/>");
                
            // Inlining the bundle in the head defines Chart before the body script runs.
            html.Append("<script>" + chartJsBundle + "</script>");
            
            html.Append("</head>");

            html.Append("<body style='width:100%;height:100%;'>");

            html.Append("  <div id='chart-container' style='width:98%;height:98%;position:absolute;right:49%;bottom:49%;transform:translate(49%,49%);'>");
            // The id 'chart' is the one GetChartScript looks up, so changing one requires changing
            // the other.
            html.Append("    <canvas id='chart' style='background-color:#F7F8F9;'/>");
            html.Append("  </div>");

            html.Append("  <script>" + chartConfig + "</script>");
            
            html.Append("</body>");
            html.Append("</html>");

            return html.ToString();
        }

        internal static string GetChartScript(string chartConfig)
        {
            var script = new StringBuilder();

            script.Append("var config = " + chartConfig + ";");

            // Creating the chart in window.onload waits until the page, including the canvas, has
            // loaded.
            script.Append("window.onload = function() {");
            script.Append("  var canvasContext = document.getElementById('chart').getContext('2d');");
            script.Append("  new Chart(canvasContext, config);");
            script.Append("};");

            return script.ToString();
        }

        /// <summary>
        /// message is inserted without HTML encoding, so any markup it contains is rendered.
        /// </summary>
        internal static string BuildHtmlMessage(string message)
        {
            var html = new StringBuilder();
            
            html.Append("<html style='width:97%;height:100%;background-color:#F7F8F9;'>");
            html.Append("<head>");
            html.Append("<meta name='viewport' content='width=device-width,initial-scale=1,maximum-scale=1'/>");
            
            html.Append("<style>");
            html.Append("    html, body {");
            html.Append(string.Format("      width:100%;height:100%;background-color:#F7F8F9;font-size:{0};color:{1};", FontSize, FontColor));
            html.Append("      font-family:-apple-system,'San Francisco','Helvetica Neue',Helvetica,'Lucida Grande',");
            html.Append("'Droid Sans',Roboto,'Segoe UI',Arial,sans-serif;");
            html.Append("    }");
            html.Append("    .container {");
            // Centers the container with absolute offsets plus a 50% translate.
            html.Append("        position:absolute;right:50%;bottom:50%;transform:translate(50%,50%);");
            html.Append("    }");
            html.Append("</style>");
            
            html.Append("</head>");

            html.Append("<body style='width:100%;height:100%;'>");
            html.Append("    <div class='container'><span>" + message + "</span></div>");
            html.Append("</body>");
            html.Append("</html>");

            return html.ToString();
        }

        /// <summary>
        /// Produces one label per day from begin, excluding end. For example, a begin on the 1st at
        /// 00:00 and an end on the 4th at 00:00 give labels for the 1st, 2nd and 3rd; a begin at or
        /// after end gives none. The invariant culture fixes the layout that the parser in
        /// GetXAxisTime reads back.
        /// </summary>
        internal static object[] GetLabels(DateTime timestampChartBegin, DateTime timestampChartEnd)
        {
            var labels = new List<object>();

            for (var time = timestampChartBegin; time < timestampChartEnd; time += TimeSpan.FromDays(1))
            {
                labels.Add(time.ToString("dd.MM.yyyy HH:mm:ss", CultureInfo.InvariantCulture));
            }

            return labels.ToArray();
        }

        /// <summary>
        /// The axis is hidden but still places the points; its parser must describe the same layout
        /// as the label format in GetLabels, since the ticks come from those labels.
        /// </summary>
        internal static object GetXAxisTime(string axisFontColor)
        {
            return new
                   {
                       type  = "time",
                       display = false,
                       ticks = new
                               {
                                   source        = "labels",
                                   fontColor     = axisFontColor,
                                   fontSize      = FontSize
                               },
                       time = new
                              {
                                  unit          = "day",
                                  tooltipFormat = "DD.MM.YYYY HH:mm:ss",
                                  parser        = "DD.MM.YYYY HH:mm:ss",
                                  displayFormats = new { day = "DD.MM." }
                              }
                   };
        }

        internal static object GetXAxis(string axisFontColor, string label)
        {
            return new
                   {
                       display    = false,
                       scaleLabel = new
                       {
                           display     = true,
                           fontColor   = axisFontColor,
                           fontSize    = FontSize,
                           labelString = label
                       },
                       ticks = new
                               {
                                   source      = "labels",
                                   fontColor   = axisFontColor,
                                   fontSize    = FontSize
                               }
                   };
        }

        /// <summary>
        /// The axis is shown only for a non-empty label, and grid lines stay off the chart area.
        /// stepSize falls back to StepSize, so a range of 16 to 28 gets ticks at 16, 20, 24 and 28.
        /// </summary>
        internal static object GetYAxis(string axisId, string axisPosition, string label, string axisFontColor
                                      , double ticksMin, double ticksMax, double? stepSize = null)
        {
            return new
                   {
                       type     = "linear",
                       display  = !string.IsNullOrEmpty(label),
                       position = axisPosition,
                       id       = axisId,
                       scaleLabel = new
                                    {
                                        display     = true,
                                        fontColor   = axisFontColor,
                                        fontSize    = FontSize,
                                        labelString = label
                                    },
                       gridLines = new { drawOnChartArea = false },
                       ticks = new
                               {
                                   fontColor   = axisFontColor,
                                   fontSize    = FontSize,
                                   min         = ticksMin,
                                   max         = ticksMax,
                                   stepSize    = stepSize ?? StepSize
                               }
                   };
        }

        /// <summary>
        /// A horizontal two-point line at value between the two timestamps, dashed 3 on 3, with
        /// hidden points.
        /// </summary>
        public static object GetDashLine(string yAxisId, DateTime timestampBegin, DateTime timestampEnd, double value, string color)
        {
            return new
                   {
                       type        = "line",
                       yAxisID     = yAxisId,
                       borderColor = color,
                       backgroundColor = color,
                       borderWidth = 0.5,
                       borderDash  = new[] { 3, 3 },
                       pointRadius = new[] { 0.0, 0.0 },
                       pointBackgroundColor = new[] { ColorBackground, ColorBackground },
                       fill                 = false,
                       lineTension          = 0,
                       data                 = new[]
                                              {
                                                  new ChartItem(timestampBegin, value),
                                                  new ChartItem(timestampEnd, value)
                                              }
                   };
        }

        /// <summary>
        /// Takes the smaller of MinY and one below the threshold, then rounds down to a multiple of
        /// StepSize. For example, MinY 17.3 and threshold 18 give min(17.3, 17) = 17 and floor(17 /
        /// 4) * 4 = 16. Null data gives null, and a null threshold uses MinY alone.
        /// </summary>
        internal static double? LowerBound(this ChartData data, double? lower) => data == null ? (double?)null : 
                                                                                                  Math.Floor((lower == null ? data.MinY : 
                                                                                                                              Math.Min(data.MinY, lower.Value - 1)) / StepSize) * StepSize;
        /// <summary>
        /// Mirrors LowerBound: MaxY 26.2 and threshold 25 give max(26.2, 26) = 26.2 and ceil(6.55)
        /// * 4 = 28; the 1-unit margin keeps the threshold inside the range.
        /// </summary>
        internal static double? UpperBound(this ChartData data, double? upper) => data == null ? (double?)null : 
                                                                                                  Math.Ceiling((upper == null ? data.MaxY : 
                                                                                                                                Math.Max(data.MaxY, upper.Value + 1)) / StepSize) * StepSize;
        /// <summary>
        /// Rounds MaxY up with no threshold, so 30 gives 32.
        /// </summary>
        internal static double? UpperBound(this ChartData data) => data == null ? (double?)null : 
                                                                                  Math.Ceiling(data.MaxY / StepSize) * StepSize;

        /// <summary>
        /// Returns the amount that lifts a negative bottom to zero, so -8 gives 8; zero, positive
        /// values and NaN give 0.
        /// </summary>
        internal static double GetOffsetToZero(this double bottom) => !(bottom < 0) ? 0 : -bottom;
        /// <summary>
        /// Adds the offset to value, so 8.Shift(-3) gives 5.
        /// </summary>
        internal static double Shift(this double offset, double value) => value + offset;

        internal static double Distance(double value1, double value2) => Math.Abs(value1 - value2);
    }
}
