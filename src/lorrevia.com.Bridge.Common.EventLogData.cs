using System;

namespace lorrevia.com.Bridge.Common
{
    /// <summary>
    /// イベントログAPIの情報
    /// </summary>
    public class EventLogData
    {
        /// <summary>
        /// イベントログAPIの種類
        /// </summary>
        public enum APITypeCode
        {
            /// <summary>
            /// 旧API（Windows NT 6未満）
            /// </summary>
            Windows2003,
            /// <summary>
            /// 新API
            /// </summary>
            Modernized,
        }

        /// <summary>
        /// 実行中のOSのAPI種類
        /// </summary>
        public static APITypeCode APIType
        {
            get
            {
                OperatingSystem os = Environment.OSVersion;
                if (os.Platform == PlatformID.Win32NT && os.Version.Major < 6)
                {
                    return APITypeCode.Windows2003;
                }
                return APITypeCode.Modernized;
            }
        }
    }
}
