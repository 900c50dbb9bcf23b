namespace EldaDor.ViewModels.Pages
{
    /// <summary>
    /// The shell's routes: each member's name is the route.
    /// </summary>
    public enum AppShellRouting
    {
        ReadSensor,
        History,
        About,
        SensorDetails,
        SensorDetailsDeliveryCondition,
        ReadMeOssPage
    }

    /// <summary>
    /// The query properties of the sensor details page: each member's name is the query name.
    /// </summary>
    public enum SensorDetailsRouting
    {
        SensorType,
        GuidD,
        EnteredPin,
        IsNewData,
        WithCloudConnection,
        IsUploaded,
        GeoLocationText
    }

    /// <summary>
    /// The query properties of the delivery condition page.
    /// </summary>
    public enum SensorDeliveryConditionRouting
    {
        SensorId,
        BatteryCapacity
    }
}
