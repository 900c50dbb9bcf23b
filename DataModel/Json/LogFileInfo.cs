/*
 * Describes a log's size, start and stop times, entry count, and read and write indexes as
 * nullable JSON properties. Values are copied from a GlogLogInfo or from an ILogFileInfoExt
 * source.
 */
using System;
using DataModel.Glog;
using Newtonsoft.Json;

namespace DataModel.Json
{
    public class LogFileInfo
    {
        [JsonConstructor]
        public LogFileInfo() { }

        internal LogFileInfo(GlogLogInfo glogLogInfo)
        {
            size = glogLogInfo.Size;
            startTime = glogLogInfo.StartTime;
            stopTime = glogLogInfo.StopTime;
            count = glogLogInfo.Count;
            readIndex = glogLogInfo.ReadIndex;
            writeIndex = glogLogInfo.WriteIndex;
        }

        /// <summary>
        /// The start and stop times come from the source's timestamp properties; size, count and
        /// both indexes are read from its Raw member.
        /// </summary>
        public LogFileInfo(ILogFileInfoExt logFileInfoExt)
        {
            size = logFileInfoExt.Raw.size;
            startTime = logFileInfoExt.StartTimestamp;
            stopTime = logFileInfoExt.StopTimestamp;
            count = logFileInfoExt.Raw.count;
            readIndex = logFileInfoExt.Raw.readIndex;
            writeIndex = logFileInfoExt.Raw.writeIndex;
        }

        /// <summary>
        /// Every property is nullable and each null one is left out, so an instance built with the
        /// parameterless constructor gives an empty string.
        /// </summary>
        public override string ToString()
        {
            return (!size.HasValue ? "" : $"  size: {size}\n") +
                (!startTime.HasValue ? "" : $"  startTime: {startTime}\n") +
                (!stopTime.HasValue ? "" : $"  stopTime: {stopTime}\n") +
                (!count.HasValue ? "" : $"  count: {count}\n") +
                (!readIndex.HasValue ? "" : $"  readIndex: {readIndex}\n") +
                (!writeIndex.HasValue ? "" : $"  writeIndex: {writeIndex}\n");
        }

        public int? size { get; set; }
        public DateTime? startTime { get; set; }
        public DateTime? stopTime { get; set; }
        public int? count { get; set; }
        public int? readIndex { get; set; }
        public int? writeIndex { get; set; }
    }
}
