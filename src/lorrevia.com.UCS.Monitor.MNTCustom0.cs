using lorrevia.com.Bridge.Common;

namespace lorrevia.com.UCS.Monitor
{
    /// <summary>
    /// グラフ種別のないカスタム記録
    /// </summary>
    public class MNTCustom0 : MNTCustomBase
    {
        /// <summary>
        /// MNTCustom0を生成します。
        /// </summary>
        public MNTCustom0(WatcherTypeCode inWatcherType, UTCDateTime inMonitorTime, UTCDateTime inLastMonitorTime,
            string inCustomOrderNamePattern, string inCustomKeyStringPattern, string inCustomValueStringPattern,
            string inCustomKey1, string inCustomKey2, string inCustomKey3, string inCustomKey4, string inCustomKey5,
            CustomStatusCode inCustomStatus, string inCustomWatchCD, float inValue1, float inValue2, float inValue3)
            : base(inWatcherType, inMonitorTime, inLastMonitorTime, inCustomOrderNamePattern, inCustomKeyStringPattern, inCustomValueStringPattern,
                inCustomKey1, inCustomKey2, inCustomKey3, inCustomKey4, inCustomKey5, inCustomStatus, inCustomWatchCD, inValue1, inValue2, inValue3)
        {
        }
    }
}
