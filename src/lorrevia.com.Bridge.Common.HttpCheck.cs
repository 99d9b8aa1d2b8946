/*
 * Sends one GET to a URL whose host is already an address, with the Host header carrying the
 * original host name. It records the status, the elapsed time and a one-line result that names the
 * original URL. Check returns true only for a non-redirect response. A 3xx response with a
 * Location header returns false with RedirectLocation set, leaving the caller to decide whether to
 * follow it. Proxy use and credentials come from the WebProxyInfoBase passed in, through
 * doGetProxy.
 */
using System;
using System.Diagnostics;
using System.Net;

namespace lorrevia.com.Bridge.Common
{
    /// <summary>
    /// 名前解決済みのURLにGETを1回送ります（Hostヘッダは元のホスト名）。
    /// </summary>
    public class HttpCheck
    {
        private string m_ResolvedURL;
        private string m_HostName;
        private string m_UserAgent;
        private string m_OriginalURL;
        private int m_TimeoutMilliSeconds;
        private WebProxyInfoBase m_WebProxyInfo;

        /// <summary>
        /// HTTPの処理に自動でリダイレクトを辿らせるか
        /// </summary>
        public bool AllowAutoRedirect { get; set; }

        /// <summary>
        /// 自動リダイレクトの上限
        /// </summary>
        public int MaximumAutoRedirections { get; set; }

        /// <summary>
        /// 辿らなかったリダイレクトが返されたか
        /// </summary>
        public bool RedirectOccurred { get; private set; }

        /// <summary>
        /// リダイレクトのLocationヘッダ
        /// </summary>
        public string RedirectLocation { get; private set; }

        /// <summary>
        /// 応答のステータス
        /// </summary>
        public HttpStatusCode HttpStatus { get; private set; }

        /// <summary>
        /// 応答時間（ミリ秒）
        /// </summary>
        public long RoundTripTime { get; private set; }

        /// <summary>
        /// 結果の1行
        /// </summary>
        public string ResultMessage { get; private set; }

        /// <summary>
        /// HttpCheckを生成します。
        /// </summary>
        /// <param name="inResolvedURL">ホストをアドレスにしたURL</param>
        /// <param name="inHostName">Hostヘッダに使うホスト名</param>
        /// <param name="inUserAgent">User-Agent（nullなら送らない）</param>
        /// <param name="inOriginalURL">元のURL</param>
        /// <param name="inTimeoutMilliSeconds">タイムアウト（ミリ秒）</param>
        /// <param name="inWebProxyInfo">プロキシ設定</param>
        public HttpCheck(string inResolvedURL, string inHostName, string inUserAgent, string inOriginalURL, int inTimeoutMilliSeconds, WebProxyInfoBase inWebProxyInfo)
        {
            m_ResolvedURL = inResolvedURL;
            m_HostName = inHostName;
            m_UserAgent = inUserAgent;
            m_OriginalURL = inOriginalURL;
            m_TimeoutMilliSeconds = inTimeoutMilliSeconds;
            m_WebProxyInfo = inWebProxyInfo;
        }

        /// <summary>
        /// GETを送ります。
        /// </summary>
        /// <returns>true:リダイレクト以外の応答を受けた（ステータスはHttpStatus）</returns>
        public bool Check()
        {
            // Results of a previous call are cleared first so one instance can be checked
            // repeatedly; each return path below sets ResultMessage afresh.
            RedirectOccurred = false;
            RedirectLocation = null;
            HttpStatus = 0;
            RoundTripTime = 0;
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(m_ResolvedURL);
            request.Method = "GET";
            // Setting Host lets the connection go to the resolved address while the server still
            // sees the original name, as name-based virtual hosts need.
            request.Host = m_HostName;
            request.Timeout = m_TimeoutMilliSeconds;
            request.AllowAutoRedirect = AllowAutoRedirect;
            // A limit of zero or less leaves the framework's default redirection limit in place.
            if (AllowAutoRedirect && MaximumAutoRedirections > 0)
            {
                request.MaximumAutomaticRedirections = MaximumAutoRedirections;
            }
            if (m_UserAgent != null)
            {
                request.UserAgent = m_UserAgent;
            }
            // A null proxy makes a direct connection that bypasses the system proxy.
            request.Proxy = doGetProxy();

            // Timing covers connecting, sending and receiving the response headers; it is read as
            // soon as a response is in hand.
            Stopwatch stopwatch = Stopwatch.StartNew();
            HttpWebResponse response = null;
            try
            {
                response = (HttpWebResponse)request.GetResponse();
            }
            catch (WebException ex)
            {
                // HTTP error statuses such as 404 or 500 arrive as a WebException carrying a
                // response and are handled like any other response. Only failures with no
                // response, such as a timeout or a refused connection, return false here.
                response = ex.Response as HttpWebResponse;
                if (response == null)
                {
                    ResultMessage = m_OriginalURL + " : " + UserException.GetExceptionMessage(ex);
                    return false;
                }
            }
            // Disposing the response frees its connection; the body is never read.
            using (response)
            {
                RoundTripTime = stopwatch.ElapsedMilliseconds;
                HttpStatus = response.StatusCode;
                int statusCode = (int)response.StatusCode;
                ResultMessage = m_OriginalURL + " : " + statusCode + " " + response.StatusDescription + " time=" + RoundTripTime + "ms";
                string location = response.Headers[HttpResponseHeader.Location];
                // Only a 3xx status that has a Location header counts as a redirect; a 3xx without
                // one, such as a plain 304, falls through and returns true.
                if (statusCode >= 300 && statusCode < 400 && location != null)
                {
                    RedirectOccurred = true;
                    RedirectLocation = location;
                    ResultMessage += " Location=" + RedirectLocation;
                    return false;
                }
            }
            return true;
        }

        private IWebProxy doGetProxy()
        {
            if (m_WebProxyInfo == null || !m_WebProxyInfo.UseProxyServer)
            {
                return null;
            }
            // UseProxyServerSettings selects the configured host and port; otherwise the system's
            // proxy settings are used.
            IWebProxy proxy = m_WebProxyInfo.UseProxyServerSettings ? new WebProxy(m_WebProxyInfo.ProxyServerFQDN, m_WebProxyInfo.ProxyServerPort) : WebRequest.GetSystemWebProxy();
            // Default credentials take precedence over the clear-text user; with neither flag set,
            // the proxy's credentials are left as they are.
            if (m_WebProxyInfo.UseProxyDefaultCredential)
            {
                proxy.Credentials = CredentialCache.DefaultCredentials;
            }
            else if (m_WebProxyInfo.UseProxyClearTextCredential)
            {
                proxy.Credentials = new NetworkCredential(m_WebProxyInfo.ProxyServerUserCD, m_WebProxyInfo.ProxyServerUserPassword, m_WebProxyInfo.ProxyServerUserDomain);
            }
            return proxy;
        }
    }
}
