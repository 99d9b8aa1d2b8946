/*
 * Common record for the Ping, HTTP and TCP-port checks. The constructor flattens every argument
 * into one string array, and GetValues returns that array. The subclasses differ only in the
 * endpoint values they pass, so the array's length depends on the type. Round-trip times of -1,
 * meaning none, are written as the text "-1".
 */
using System.Collections.Generic;
using lorrevia.com.Bridge.Common;

namespace lorrevia.com.UCS.Monitor
{
    /// <summary>
    /// エンドポイント監視（PING、HTTP、TCPポート）の1エンドポイントの集計記録
    /// </summary>
    public abstract class MNTEndpointBase : MNTBase
    {
        /// <summary>
        /// Built once in the constructor. GetValues hands out this same array, not a copy.
        /// </summary>
        private string[] m_Values;

        /// <summary>
        /// MNTEndpointBaseを生成します。日時は現在日時です。
        /// </summary>
        /// <param name="inWatcherType">監視種別</param>
        /// <param name="inOwnerID">オーナーID</param>
        /// <param name="inOwnerCD">オーナー識別コード</param>
        /// <param name="inNodeID">ノードID</param>
        /// <param name="inForDisplayEndpoint">表示用エンドポイント</param>
        /// <param name="inEndpointValues">監視先の値</param>
        /// <param name="inSuccessCount">成功数</param>
        /// <param name="inFailureCount">失敗数</param>
        /// <param name="inMinimumRoundTripTime">最小応答時間（-1:なし）</param>
        /// <param name="inMaximumRoundTripTime">最大応答時間（-1:なし）</param>
        /// <param name="inAverageRoundTripTime">平均応答時間（-1:なし）</param>
        /// <param name="inResultMessage">結果の詳細</param>
        protected MNTEndpointBase(WatcherTypeCode inWatcherType, string inOwnerID, string inOwnerCD, string inNodeID, string inForDisplayEndpoint, string[] inEndpointValues,
            int inSuccessCount, int inFailureCount, long inMinimumRoundTripTime, long inMaximumRoundTripTime, long inAverageRoundTripTime, string inResultMessage)
            : base(inWatcherType, UTCDateTime.NowDateTime)
        {
            // The order is fixed: owner ID, owner code, node ID and display endpoint, then the
            // endpoint values, then success count, failure count, minimum, maximum and average
            // round-trip times, and the message. With one endpoint value (Ping, HTTP) the array
            // has 4 + 1 + 6 = 11 entries. With FQDN and port (TCP) it has 12.
            List<string> values = new List<string> { inOwnerID, inOwnerCD, inNodeID, inForDisplayEndpoint };
            values.AddRange(inEndpointValues);
            values.AddRange(new string[] { inSuccessCount.ToString(), inFailureCount.ToString(), inMinimumRoundTripTime.ToString(),
                inMaximumRoundTripTime.ToString(), inAverageRoundTripTime.ToString(), inResultMessage });
            m_Values = values.ToArray();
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
