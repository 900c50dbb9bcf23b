/*
 * Builds chart HTML for shock, temperature, environmental-condition and shock-detail data as
 * nullable strings. The time-based charts take a begin and end timestamp. The temperature and
 * humidity limits are nullable doubles.
 */
using System;
using EldaDor.Models;

namespace EldaDor.Interfaces
{
    public interface IHtmlChartService
    {
        string? BuildShockChart(DateTime timestampChartBegin, DateTime timestampChartEnd, ChartData dataShock);
        string? BuildTemperatureChart(DateTime timestampChartBegin, DateTime timestampChartEnd, ChartData dataTemperature, double? temperatureLower, double? temperatureUpper);
        string? BuildEnvironmentalConditionChart(DateTime timestampChartBegin, DateTime timestampChartEnd, ChartData dataTemperature, double? temperatureLower, double? temperatureUpper, ChartData dataHumidity, double? humidityUpper);
        string? BuildShockDetailsChart(ChartData dataX, ChartData dataY, ChartData dataZ);
    }
}
