/*
 * Records total and available physical-memory bytes for one reading. The monitor time goes to the
 * base, and the previous reading's time is kept in a private field. GetValues returns the previous
 * time, total bytes and available bytes as strings, in that order.
 */
using lorrevia.com.Bridge.Common;

namespace lorrevia.com.UCS.Monitor
{
    /// <summary>
    /// 物理メモリ（全体と空きのバイト数）の記録
    /// </summary>
    public class MNTPhysicalMemory : MNTBase_WithStatus
    {
        /// <summary>
        /// Has no property and is used only as the first entry from GetValues.
        /// </summary>
        private UTCDateTime m_LastMonitorTime;

        /// <summary>
        /// 全体のバイト数
        /// </summary>
        public long TotalBytes { get; private set; }

        /// <summary>
        /// 空きのバイト数
        /// </summary>
        public long AvailableBytes { get; private set; }

        /// <summary>
        /// MNTPhysicalMemoryを生成します。
        /// </summary>
        public MNTPhysicalMemory(WatcherTypeCode inWatcherType, UTCDateTime inLastMonitorTime, long inTotalBytes, long inAvailableBytes, UTCDateTime inMonitorTime)
            : base(inWatcherType, inMonitorTime)
        {
            m_LastMonitorTime = inLastMonitorTime;
            TotalBytes = inTotalBytes;
            AvailableBytes = inAvailableBytes;
        }

        /// <summary>
        /// この読み取りの値
        /// </summary>
        protected override string[] GetValues()
        {
            return new string[] { m_LastMonitorTime.SaveDateTime, TotalBytes.ToString(), AvailableBytes.ToString() };
        }
    }
}
