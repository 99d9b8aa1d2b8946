/*
 * Tries one TCP connection to a fixed address and port within a time limit and records how long it
 * took. Check waits on an asynchronous connect and reports either a timeout or a socket error in
 * ResultMessage. On success it stores the elapsed time.
 */
using System;
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;

namespace lorrevia.com.Bridge.Common
{
    /// <summary>
    /// TCPで1回接続を試みます。
    /// </summary>
    public class TCPPortCheck
    {
        private IPAddress m_IPAddress;
        private int m_PortNumber;
        private int m_TimeoutMilliSeconds;

        /// <summary>
        /// 接続時間（ミリ秒）
        /// </summary>
        public long RoundTripTime { get; private set; }

        /// <summary>
        /// 前回の結果の1行
        /// </summary>
        public string ResultMessage { get; private set; }

        /// <summary>
        /// TCPPortCheckを生成します。
        /// </summary>
        public TCPPortCheck(IPAddress inIPAddress, int inPortNumber, int inTimeoutMilliSeconds)
        {
            m_IPAddress = inIPAddress;
            m_PortNumber = inPortNumber;
            m_TimeoutMilliSeconds = inTimeoutMilliSeconds;
        }

        /// <summary>
        /// タイムアウト内に接続できるか調べます。
        /// </summary>
        /// <returns>true:接続できた</returns>
        public bool Check()
        {
            // A port outside the valid range throws here, before the try, so it is not turned into
            // a false result.
            string target = new IPEndPoint(m_IPAddress, m_PortNumber).ToString();
            RoundTripTime = 0;
            Stopwatch stopwatch = Stopwatch.StartNew();
            using (TcpClient client = new TcpClient(m_IPAddress.AddressFamily))
            {
                try
                {
                    IAsyncResult result = client.BeginConnect(m_IPAddress, m_PortNumber, null, null);
                    // WaitOne returning false means the limit passed; leaving the using block then
                    // closes the client.
                    if (!result.AsyncWaitHandle.WaitOne(m_TimeoutMilliSeconds))
                    {
                        ResultMessage = target + " : Timeout";
                        return false;
                    }
                    // A refused or unreachable connection throws SocketException here, which the
                    // catch below turns into false.
                    client.EndConnect(result);
                }
                catch (SocketException ex)
                {
                    ResultMessage = target + " : " + ex.Message;
                    return false;
                }
            }
            // Read after the using block, so the time covers disposing the client as well as
            // connecting.
            RoundTripTime = stopwatch.ElapsedMilliseconds;
            ResultMessage = target + " : Connected time=" + RoundTripTime + "ms";
            return true;
        }
    }
}
