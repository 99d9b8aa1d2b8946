/*
 * Converts strings to and from Base64 over their UTF-8 bytes; null encodes as an empty string,
 * while decoding throws FormatException on text that is not valid Base64.
 */
using System;
using System.Text;

namespace lorrevia.com.Bridge.Common
{
    /// <summary>
    /// 文字列変換
    /// </summary>
    public static class ConvertMethod
    {
        /// <summary>
        /// 文字列のUTF-8バイトをBase64にします。
        /// </summary>
        public static string String2Base64_UTF8(string inString)
        {
            return Convert.ToBase64String(Encoding.UTF8.GetBytes(inString ?? string.Empty));
        }

        /// <summary>
        /// String2Base64_UTF8の逆変換です。
        /// </summary>
        public static string Base64_UTF82String(string inBase64)
        {
            // Byte sequences that are not valid UTF-8 decode to replacement characters rather than
            // raising an error.
            return Encoding.UTF8.GetString(Convert.FromBase64String(inBase64));
        }
    }
}
