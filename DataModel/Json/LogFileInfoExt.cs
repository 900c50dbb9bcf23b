using DataModel.Extension;
using DataModel.Glog;
using Newtonsoft.Json;

namespace DataModel.Json
{
    internal static partial class JsonFactory
    {
        internal static ILogFileInfoExt GetLogFileInfo(LogFileInfo j10LogFileInfo)
        {
            return new LogFileInfoExt(j10LogFileInfo);
        }

        internal static ILogFileInfoExt GetLogFileInfo(GlogLogInfo glogLogInfo)
        {
            return new LogFileInfoExt(glogLogInfo);
        }

        #region LogFileInfoExt

        /// <summary>
        /// Wraps a possibly null log file summary. A missing summary gives a count of 0 and the
        /// timestamps that GetBelmetecUtcTime produces for null.
        /// </summary>
        private class LogFileInfoExt : ILogFileInfoExt
        {
            private readonly LogFileInfo _j10LogFileInfo;

            LogFileInfo ILogFileInfoExt.Raw => _j10LogFileInfo;

            public bool IsValid => _j10LogFileInfo != null;

            internal LogFileInfoExt(LogFileInfo j10LogFileInfo)
            {
                _j10LogFileInfo = j10LogFileInfo;
            }

            internal LogFileInfoExt(GlogLogInfo glogLogInfo)
            {
                _j10LogFileInfo = new LogFileInfo(glogLogInfo);
            }

            public override string ToString()
            {
                return _j10LogFileInfo?.ToString();
            }

            /// <summary>
            /// The conditional access passes null to GetBelmetecUtcTime when the summary is
            /// missing, so the extension decides the result for that case.
            /// </summary>
            public System.DateTime StartTimestamp => (_j10LogFileInfo?.startTime).GetBelmetecUtcTime();

            public System.DateTime StopTimestamp => (_j10LogFileInfo?.stopTime).GetBelmetecUtcTime();

            public int Count => _j10LogFileInfo?.count ?? 0;
        }

        #endregion LogFileInfoExt
    }
}
