/*
 * Sends one ICMP echo using the settings held in its properties and records the outcome for the
 * caller to read. Check resets the previous results and then sets ResultMessage on every path. On
 * success it also fills RoundTripTime; when an exception was thrown it also stores that exception.
 */
using System;
using System.Net.NetworkInformation;

namespace lorrevia.com.Bridge.Common
{
    /// <summary>
    /// ICMPエコーを1回送ります。
    /// </summary>
    public class PingCheck
    {
        /// <summary>
        /// 宛先
        /// </summary>
        public string FQDN { get; set; }

        /// <summary>
        /// タイムアウト（ミリ秒）
        /// </summary>
        public int Timeout { get; set; }

        /// <summary>
        /// データサイズ（バイト）
        /// </summary>
        public int BufferSize { get; set; }

        /// <summary>
        /// TTL
        /// </summary>
        public int Ttl { get; set; }

        /// <summary>
        /// 断片化を許すか
        /// </summary>
        public bool Fragment { get; set; }

        /// <summary>
        /// 応答時間（ミリ秒）
        /// </summary>
        public long RoundTripTime { get; private set; }

        /// <summary>
        /// 前回の失敗の例外（例外のない失敗ではnull）
        /// </summary>
        public Exception Exception { get; private set; }

        /// <summary>
        /// 前回の結果の1行
        /// </summary>
        public string ResultMessage { get; private set; }

        /// <summary>
        /// 1回送ります。
        /// </summary>
        /// <returns>true:応答あり</returns>
        public bool Check()
        {
            // Reset first so a failed call never leaves the time or exception of an earlier call
            // behind.
            RoundTripTime = 0;
            Exception = null;
            try
            {
                using (Ping ping = new Ping())
                {
                    // The payload is BufferSize zero bytes, and Fragment is inverted because
                    // PingOptions takes a don't-fragment flag.
                    PingReply reply = ping.Send(FQDN, Timeout, new byte[BufferSize], new PingOptions(Ttl, !Fragment));
                    // A failed reply such as a timeout arrives as a status rather than an
                    // exception, so Exception stays null here.
                    if (reply.Status != IPStatus.Success)
                    {
                        ResultMessage = FQDN + " : " + reply.Status;
                        return false;
                    }
                    RoundTripTime = reply.RoundtripTime;
                    ResultMessage = "Reply from " + reply.Address + " : bytes=" + BufferSize + " time=" + reply.RoundtripTime + "ms";
                    return true;
                }
            }
            catch (Exception ex)
            {
                // Any thrown exception, such as one from a negative BufferSize, ends here as
                // false, with its whole inner-exception chain in the message.
                Exception = ex;
                ResultMessage = FQDN + " : " + UserException.GetExceptionMessage(ex);
                return false;
            }
        }
    }
}
