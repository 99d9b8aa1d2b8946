/*
 * Resolves a host name to one address, returned either as an IPAddress or as text. A literal
 * address is returned without any lookup, and IPv4 results are preferred over others. On a
 * failure, warning 1000 is written through the service in the message info, and then a
 * DNSRecoveryException is thrown.
 */
using System;
using System.Net;
using System.Net.Sockets;
using lorrevia.com.UCS.Resource;

namespace lorrevia.com.UCS.Common
{
    /// <summary>
    /// 名前解決。解決できなければ警告を書いてDNSRecoveryExceptionを投げます。
    /// </summary>
    public static class DNSRecovery
    {
        /// <summary>
        /// Message resource used for the warning written when a lookup fails.
        /// </summary>
        private static UCSResource s_UCSResource = new UCSResource("DNSRecovery");

        /// <summary>
        /// FQDNのIPアドレスを文字列で取得します。IPアドレスはそのまま返します。
        /// </summary>
        public static string GetIPAddress(DNSRecoveryMessageInfo inDNSRecoveryMessageInfo, string inFQDN)
        {
            return Resolve(inDNSRecoveryMessageInfo, inFQDN).ToString();
        }

        /// <summary>
        /// FQDNを解決します（IPv4アドレスを優先）。
        /// </summary>
        internal static IPAddress Resolve(DNSRecoveryMessageInfo inDNSRecoveryMessageInfo, string inFQDN)
        {
            IPAddress address;
            if (IPAddress.TryParse(inFQDN, out address))
            {
                return address;
            }
            // Stays empty when the lookup returns no addresses without throwing, so the exception
            // text then carries only the name.
            string error = string.Empty;
            try
            {
                IPAddress[] addresses = Dns.GetHostAddresses(inFQDN);
                if (addresses.Length != 0)
                {
                    // Example: a lookup that gives one IPv6 and one IPv4 address returns the IPv4
                    // one; if all results are IPv6, the first is used.
                    return Array.Find(addresses, item => item.AddressFamily == AddressFamily.InterNetwork) ?? addresses[0];
                }
            }
            catch (Exception ex) when (ex is SocketException || ex is ArgumentException)
            {
                error = ex.Message;
            }
            inDNSRecoveryMessageInfo.NTServiceBase.WriteWarningMessage(inDNSRecoveryMessageInfo.SubModule, inDNSRecoveryMessageInfo.OwnerCD, s_UCSResource, 1000,
                new string[] { inFQDN, error });
            throw new DNSRecoveryException("DNS Resolve Error : " + inFQDN + (error.Length == 0 ? string.Empty : " : " + error));
        }
    }
}
