/*
 * Records one processor's busy percentage as a record with a status; its values are the previous
 * monitor time, the CPU name and the usage.
 */
using lorrevia.com.Bridge.Common;

namespace lorrevia.com.UCS.Monitor
{
    /// <summary>
    /// 1つのプロセッサの使用率（%）の記録
    /// </summary>
    public class MNTCPUBusy : MNTBase_WithStatus
    {
        /// <summary>
        /// Written as the first value column; the record's own time is written separately by
        /// GetRow.
        /// </summary>
        private UTCDateTime m_LastMonitorTime;

        /// <summary>
        /// CPUのインスタンス名
        /// </summary>
        public string CPUName { get; private set; }

        /// <summary>
        /// 使用率（%）
        /// </summary>
        public float Value { get; private set; }

        /// <summary>
        /// MNTCPUBusyを生成します。
        /// </summary>
        public MNTCPUBusy(WatcherTypeCode inWatcherType, UTCDateTime inLastMonitorTime, string inCPUName, float inValue, UTCDateTime inMonitorTime)
            : base(inWatcherType, inMonitorTime)
        {
            m_LastMonitorTime = inLastMonitorTime;
            CPUName = inCPUName;
            Value = inValue;
        }

        /// <summary>
        /// この読み取りの値
        /// </summary>
        protected override string[] GetValues()
        {
            // Example: a usage of 37.5 is written as 37.5 in every locale.
            return new string[] { m_LastMonitorTime.SaveDateTime, CPUName, ToText(Value) };
        }
    }
}
