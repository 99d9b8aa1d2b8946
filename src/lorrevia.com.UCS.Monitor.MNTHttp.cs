namespace lorrevia.com.UCS.Monitor
{
    /// <summary>
    /// HTTP監視の1エンドポイントの集計記録
    /// </summary>
    public class MNTHttp : MNTEndpointBase
    {
        /// <summary>
        /// MNTHttpを生成します。
        /// </summary>
        public MNTHttp(WatcherTypeCode inWatcherType, string inOwnerID, string inOwnerCD, string inNodeID, string inForDisplayEndpoint, string inForUseEndpoint,
            int inSuccessCount, int inFailureCount, long inMinimumRoundTripTime, long inMaximumRoundTripTime, long inAverageRoundTripTime, string inResultMessage)
            : base(inWatcherType, inOwnerID, inOwnerCD, inNodeID, inForDisplayEndpoint, new string[] { inForUseEndpoint },
                inSuccessCount, inFailureCount, inMinimumRoundTripTime, inMaximumRoundTripTime, inAverageRoundTripTime, inResultMessage)
        {
        }
    }
}
