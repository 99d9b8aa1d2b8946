namespace lorrevia.com.UCS.Monitor
{
    /// <summary>
    /// TCPポート監視の1エンドポイントの集計記録
    /// </summary>
    public class MNTTCPPort : MNTEndpointBase
    {
        /// <summary>
        /// MNTTCPPortを生成します。
        /// </summary>
        public MNTTCPPort(WatcherTypeCode inWatcherType, string inOwnerID, string inOwnerCD, string inNodeID, string inForDisplayEndpoint, TCPPortInfo inTCPPortInfo,
            int inOKCount, int inNGCount, long inMinimumRoundTripTime, long inMaximumRoundTripTime, long inAverageRoundTripTime, string inDetailMessage)
            : base(inWatcherType, inOwnerID, inOwnerCD, inNodeID, inForDisplayEndpoint, new string[] { inTCPPortInfo.FQDN, inTCPPortInfo.PortNumber.ToString() },
                inOKCount, inNGCount, inMinimumRoundTripTime, inMaximumRoundTripTime, inAverageRoundTripTime, inDetailMessage)
        {
        }
    }
}
