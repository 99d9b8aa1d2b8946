/*
 * Holds one busy-rate reading for one disk, along with the time of the previous reading. The
 * monitor time goes to the base constructor. GetValues turns the reading into three strings: the
 * previous time, the disk instance name and the busy rate.
 */
using lorrevia.com.Bridge.Common;

namespace lorrevia.com.UCS.Monitor
{
    /// <summary>
    /// 1つの物理ディスクのビジー率（%）の記録
    /// </summary>
    public class MNTDiskBusy : MNTBase_WithStatus
    {
        /// <summary>
        /// Time of the reading before this one. It has no property and is used only as the first
        /// entry from GetValues.
        /// </summary>
        private UTCDateTime m_LastMonitorTime;

        /// <summary>
        /// ディスクのインスタンス名
        /// </summary>
        public string DriveName { get; private set; }

        /// <summary>
        /// ビジー率（%）
        /// </summary>
        public float Value { get; private set; }

        /// <summary>
        /// MNTDiskBusyを生成します。
        /// </summary>
        public MNTDiskBusy(WatcherTypeCode inWatcherType, UTCDateTime inLastMonitorTime, string inDriveName, float inValue, UTCDateTime inMonitorTime)
            : base(inWatcherType, inMonitorTime)
        {
            m_LastMonitorTime = inLastMonitorTime;
            DriveName = inDriveName;
            Value = inValue;
        }

        /// <summary>
        /// この読み取りの値
        /// </summary>
        protected override string[] GetValues()
        {
            return new string[] { m_LastMonitorTime.SaveDateTime, DriveName, ToText(Value) };
        }
    }
}
