/*
 * Start and stop getters for a log file info that tolerate a null object. Both share one fallback,
 * so a missing object gives equal start and stop times.
 */
namespace DataModel.Json
{
    public static class LogFileInfoExtension
    {
        /// <summary>
        /// A missing log info gives Globals.BelmetecDateTimeBase.
        /// </summary>
        public static System.DateTime StartTimestamp(this LogFileInfo j10LogFileInfo) { return  j10LogFileInfo?.startTime ?? Globals.BelmetecDateTimeBase; }
        public static System.DateTime StopTimestamp(this LogFileInfo j10LogFileInfo) { return  j10LogFileInfo?.stopTime   ?? Globals.BelmetecDateTimeBase; }
    }
}
