/*
 * Keeps one host name with its message info so it can be resolved later. IPAddress is set only
 * after ResolveFQDN succeeds.
 */
using System.Net;

namespace lorrevia.com.UCS.Common
{
    /// <summary>
    /// 1つのFQDNを解決します。
    /// </summary>
    public class DNSRecoveryFQDN
    {
        private DNSRecoveryMessageInfo m_DNSRecoveryMessageInfo;
        private string m_FQDN;

        /// <summary>
        /// 解決したアドレス
        /// </summary>
        public IPAddress IPAddress { get; private set; }

        /// <summary>
        /// DNSRecoveryFQDNを生成します。
        /// </summary>
        public DNSRecoveryFQDN(DNSRecoveryMessageInfo inDNSRecoveryMessageInfo, string inFQDN)
        {
            m_DNSRecoveryMessageInfo = inDNSRecoveryMessageInfo;
            m_FQDN = inFQDN;
        }

        /// <summary>
        /// 解決します。解決できなければDNSRecoveryExceptionを投げます。
        /// </summary>
        public void ResolveFQDN()
        {
            // Resolve writes the warning and throws on failure, so IPAddress then keeps whatever
            // value it had before.
            IPAddress = DNSRecovery.Resolve(m_DNSRecoveryMessageInfo, m_FQDN);
        }
    }
}
