namespace lorrevia.com.UCS.Monitor
{
    /// <summary>
    /// PING監視の1エンドポイントの集計記録
    /// </summary>
    public class MNTPing : MNTEndpointBase
    {
        /// <summary>
        /// MNTPingを生成します。
        /// </summary>
        public MNTPing(WatcherTypeCode inWatcherType, string inOwnerID, string inOwnerCD, string inNodeID, string inForDisplayEndpoint, string inForUseEndpoint,
            int inSuccessCount, int inFailureCount, long inMinimumRoundTripTime, long inMaximumRoundTripTime, long inAverageRoundTripTime, string inResultMessage)
            : base(inWatcherType, inOwnerID, inOwnerCD, inNodeID, inForDisplayEndpoint, new string[] { inForUseEndpoint },
                inSuccessCount, inFailureCount, inMinimumRoundTripTime, inMaximumRoundTripTime, inAverageRoundTripTime, inResultMessage)
        {
        }
    }
}
