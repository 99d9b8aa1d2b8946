/*
 * Resolves the host of a URL and rewrites the URL to use the address instead, keeping the original
 * host for a Host header. Nothing is computed until ResolveURL is called.
 */
using System;
using System.Net;
using System.Net.Sockets;

namespace lorrevia.com.UCS.Common
{
    /// <summary>
    /// URLのホストを解決し、ホストをアドレスに置き換えたURLを作ります。
    /// </summary>
    public class DNSRecoveryURL
    {
        private DNSRecoveryMessageInfo m_DNSRecoveryMessageInfo;
        private string m_OriginalURL;

        /// <summary>
        /// 解決したアドレス
        /// </summary>
        public IPAddress IPAddress { get; private set; }

        /// <summary>
        /// ホストをアドレスに置き換えたURL
        /// </summary>
        public string URL { get; private set; }

        /// <summary>
        /// 元のホスト名（Hostヘッダ用、既定以外のポートを含む）
        /// </summary>
        public string HostName { get; private set; }

        /// <summary>
        /// DNSRecoveryURLを生成します。
        /// </summary>
        public DNSRecoveryURL(DNSRecoveryMessageInfo inDNSRecoveryMessageInfo, string inURL)
        {
            m_DNSRecoveryMessageInfo = inDNSRecoveryMessageInfo;
            m_OriginalURL = inURL;
        }

        /// <summary>
        /// URLのホストを解決します。解決できなければDNSRecoveryExceptionを投げます。
        /// </summary>
        public void ResolveURL()
        {
            // Throws UriFormatException for a malformed or relative URL, before any lookup takes
            // place.
            Uri uri = new Uri(m_OriginalURL);
            // DnsSafeHost drops the brackets of an IPv6 literal, so Resolve can parse it directly.
            IPAddress = DNSRecovery.Resolve(m_DNSRecoveryMessageInfo, uri.DnsSafeHost);
            UriBuilder builder = new UriBuilder(uri);
            builder.Host = IPAddress.AddressFamily == AddressFamily.InterNetworkV6 ? "[" + IPAddress + "]" : IPAddress.ToString();
            URL = builder.Uri.AbsoluteUri;
            HostName = uri.IsDefaultPort ? uri.Host : uri.Host + ":" + uri.Port;
        }
    }
}
