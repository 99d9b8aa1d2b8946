/*
 * Tests whether an address is private by masking its raw bytes.
 */
using System.Net;
using System.Net.Sockets;

namespace lorrevia.com.Bridge.Common
{
    /// <summary>
    /// IPアドレスの判定
    /// </summary>
    public static class IPEnvironments
    {
        /// <summary>
        /// プライベートアドレス（10/8、172.16/12、192.168/16、fc00::/7）か調べます。
        /// </summary>
        public static bool CheckPrivateIP(IPAddress inIPAddress)
        {
            byte[] bytes = inIPAddress.GetAddressBytes();
            if (inIPAddress.AddressFamily == AddressFamily.InterNetworkV6)
            {
                // Masking with 0xFE keeps the top seven bits, so first bytes 0xFC and 0xFD both
                // match.
                return (bytes[0] & 0xFE) == 0xFC;
            }
            // A second byte of 20 masks to 16 and matches, while 32 masks to 32 and does not, so
            // 172 admits second bytes 16 to 31.
            return bytes[0] == 10
                || (bytes[0] == 172 && (bytes[1] & 0xF0) == 16)
                || (bytes[0] == 192 && bytes[1] == 168);
        }
    }
}
