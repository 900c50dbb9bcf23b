/*
 * Turns sensor chart data into complete HTML pages that draw a chart. Each public Build method
 * creates a fresh builder object for one chart kind and hands it the shared colors and sizes. The
 * builder returns a JSON configuration string, which HtmlChartHelper.GetChartScript wraps into a
 * script that is merged with the bundle read in the constructor. Every Build method catches any
 * exception, logs it and returns an HTML message with the localized error text instead, so callers
 * get a page either way.
 */
using EldaDor.Interfaces;
using EldaDor.Models;
using Language;
using Logging;
using System;
using System.Reflection;
using EldaDor.Helpers;

namespace EldaDor.Services
{
    public class HtmlChartService : IHtmlChartService
    {
        /// <summary>
        /// Colors are hex strings with a trailing alpha byte. ColorInvisible has alpha zero, so
        /// datasets drawn with it keep their place in a chart without being seen.
        /// </summary>
        private const string ColorLine = "#7B909BFF"; // Line of axis and point border line
        private const string ColorFont = "#7B909BFF"; // Axis labels and legend labels
        private const string ColorSignalRed = "#E0001AFF"; // Alert color for high temperature
        private const string ColorSignalBlue = "#1A00E0FF"; // Alert color for low temperature
        private const string ColorSignalGreen = "#229922FF"; // Alert color for humidity
        private const string CommonBlueColor = "#004985FF"; // Common blue color
        private const string ColorInvisible = "#00000000"; // Inactive verlay data set
        /// <summary>
        /// These three fields are static yet written by every constructor call, so all instances
        /// share them. Each call writes the same constants, so a new instance leaves the values
        /// unchanged.
        /// </summary>
        private static double _chartPointRadius; // Sign for an active point
        private static double _chartLineWidth; // Line width of axis and border line
        private static double _chartBarThickness; // Width of bar chart bar
        private readonly string? _chartJsBundle;

        public HtmlChartService()
        {
            _chartLineWidth = 1;
            _chartPointRadius = 1;
            _chartBarThickness = 5;
            // The bundle is read once per instance from the assembly that holds App. The field is
            // nullable and is passed as is to every page this instance builds.
            _chartJsBundle = ResourceLoader.GetEmbeddedResourceString(typeof(App).GetTypeInfo().Assembly, "EldaDor.Html.Chart.bundle.min.js");
        }
        
        /// <summary>
        /// If the shock data yields no upper bound, the builder throws, and the catch below turns
        /// that into the error page.
        /// </summary>
        public string? BuildShockChart(DateTime timestampChartBegin, DateTime timestampChartEnd, ChartData dataShock)
        {
            try
            {
                var htmlChartShock = new HtmlChartShock(ColorLine, ColorFont, ColorInvisible, CommonBlueColor, _chartLineWidth, _chartBarThickness);
                var configString = htmlChartShock.GetConfig(timestampChartBegin, timestampChartEnd, dataShock);
                return HtmlChartHelper.GetHtmlWithChartConfig(_chartJsBundle, HtmlChartHelper.GetChartScript(configString));
            }
            catch (Exception ex)
            {
                this.LogError(ex);
                return HtmlChartHelper.BuildHtmlMessage(Strings.ErrorDisplayingData);
            }
        }

        public string? BuildTemperatureChart(DateTime timestampChartBegin, DateTime timestampChartEnd, ChartData dataTemperature, double? temperatureLower, double? temperatureUpper)
        {
            try
            {
                // Red and blue mark readings above and below the limits. Missing limits make
                // GetConfig throw, which ends in the error page.
                var htmlChartTemperature = new HtmlChartTemperature(ColorLine, ColorFont, ColorInvisible, ColorSignalRed, ColorSignalBlue, _chartLineWidth, _chartBarThickness);
                var configString = htmlChartTemperature.GetConfig(timestampChartBegin, timestampChartEnd, dataTemperature, temperatureLower, temperatureUpper);
                return HtmlChartHelper.GetHtmlWithChartConfig(_chartJsBundle, HtmlChartHelper.GetChartScript(configString));
            }
            catch (Exception ex)
            {
                this.LogError(ex);
                return HtmlChartHelper.BuildHtmlMessage(Strings.ErrorDisplayingData);
            }
        }

        public string? BuildEnvironmentalConditionChart(DateTime timestampChartBegin, DateTime timestampChartEnd, ChartData dataTemperature, double? temperatureLower, double? temperatureUpper, ChartData dataHumidity, double? humidityUpper)
        {
            try
            {
                // Unlike the two bar charts, the environmental chart gets the point radius instead
                // of the bar thickness.
                var htmlChartEnvironmentalCondition = new HtmlChartEnvironmentalCondition(ColorLine, ColorFont, ColorInvisible, ColorSignalRed, ColorSignalBlue, ColorSignalGreen, _chartLineWidth, _chartPointRadius);
                var configString = htmlChartEnvironmentalCondition.GetChartConfig(timestampChartBegin, timestampChartEnd, dataTemperature, temperatureLower, temperatureUpper, dataHumidity, humidityUpper);
                return HtmlChartHelper.GetHtmlWithChartConfig(_chartJsBundle, HtmlChartHelper.GetChartScript(configString));
            }
            catch (Exception ex)
            {
                this.LogError(ex);
                return HtmlChartHelper.BuildHtmlMessage(Strings.ErrorDisplayingData);
            }
        }

        public string? BuildShockDetailsChart(ChartData dataX, ChartData dataY, ChartData dataZ)
        {
            try
            {
                // The detail chart takes no time window; its x axis comes from the samples
                // themselves.
                var htmlChartShockDetails = new HtmlChartShockDetails(ColorLine, ColorFont, _chartLineWidth);
                var configString = htmlChartShockDetails.GetChartConfig(dataX, dataY, dataZ);
                return HtmlChartHelper.GetHtmlWithChartConfig(_chartJsBundle, HtmlChartHelper.GetChartScript(configString));
            }
            catch (Exception ex)
            {
                this.LogError(ex);
                return HtmlChartHelper.BuildHtmlMessage(Strings.ErrorDisplayingData);
            }
        }
    }
}
