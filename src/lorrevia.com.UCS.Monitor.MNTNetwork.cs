/*
 * Records traffic on one network interface. All values are turned into strings in the constructor:
 * previous reading time, instance name, current bandwidth, and bytes received and sent per second.
 * GetValues returns that array as built.
 */
using lorrevia.com.Bridge.Common;

namespace lorrevia.com.UCS.Monitor
{
    /// <summary>
    /// ネットワークインターフェイスの通信量の記録
    /// </summary>
    public class MNTNetwork : MNTBase
    {
        private string[] m_Values;

        /// <summary>
        /// MNTNetworkを生成します。
        /// </summary>
        public MNTNetwork(WatcherTypeCode inWatcherType, UTCDateTime inLastMonitorTime, string inInstanceName, long inCurrentBandwidth, double inBytesReceivedPerSec, double inBytesSentPerSec, UTCDateTime inMonitorTime)
            : base(inWatcherType, inMonitorTime)
        {
            m_Values = new string[] { inLastMonitorTime.SaveDateTime, inInstanceName, inCurrentBandwidth.ToString(), ToText(inBytesReceivedPerSec), ToText(inBytesSentPerSec) };
        }

        /// <summary>
        /// この読み取りの値
        /// </summary>
        protected override string[] GetValues()
        {
            return m_Values;
        }
    }
}
