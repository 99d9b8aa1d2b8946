/*
 * Records the commit limit and available bytes of virtual memory for one reading. The monitor time
 * goes to the base, and the previous reading's time is kept in a private field. GetValues returns
 * the previous time, commit limit and available bytes as strings, in that order.
 */
using lorrevia.com.Bridge.Common;

namespace lorrevia.com.UCS.Monitor
{
    /// <summary>
    /// 仮想メモリ（コミット上限と空きのバイト数）の記録
    /// </summary>
    public class MNTVirtualMemory : MNTBase_WithStatus
    {
        /// <summary>
        /// Used only as the first entry from GetValues.
        /// </summary>
        private UTCDateTime m_LastMonitorTime;

        /// <summary>
        /// コミット上限のバイト数
        /// </summary>
        public long CommitLimit { get; private set; }

        /// <summary>
        /// 空きのバイト数
        /// </summary>
        public long AvailableBytes { get; private set; }

        /// <summary>
        /// MNTVirtualMemoryを生成します。
        /// </summary>
        public MNTVirtualMemory(WatcherTypeCode inWatcherType, UTCDateTime inLastMonitorTime, long inCommitLimit, long inAvailableBytes, UTCDateTime inMonitorTime)
            : base(inWatcherType, inMonitorTime)
        {
            m_LastMonitorTime = inLastMonitorTime;
            CommitLimit = inCommitLimit;
            AvailableBytes = inAvailableBytes;
        }

        /// <summary>
        /// この読み取りの値
        /// </summary>
        protected override string[] GetValues()
        {
            return new string[] { m_LastMonitorTime.SaveDateTime, CommitLimit.ToString(), AvailableBytes.ToString() };
        }
    }
}
