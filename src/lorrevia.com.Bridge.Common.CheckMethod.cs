/*
 * Groups small static checks: a regular-expression match with optional case-insensitivity and an
 * element-wise comparison of two string arrays, together with the option enums for address and URL
 * checks, of which CheckServerPort reads CheckURLTypeCode.
 */
using System.Text.RegularExpressions;

namespace lorrevia.com.Bridge.Common
{
    /// <summary>
    /// 検査処理
    /// </summary>
    public static class CheckMethod
    {
        /// <summary>
        /// 解決したアドレスの検査方法
        /// </summary>
        public enum CheckFQDNTypeCode
        {
            /// <summary>
            /// 検査しない
            /// </summary>
            None = 0,
            /// <summary>
            /// プライベートアドレスでないこと
            /// </summary>
            ForNotPRINEZO = 1,
            /// <summary>
            /// プライベートアドレスであること
            /// </summary>
            ForPRINEZO = 2,
        }

        /// <summary>
        /// URLの検査方法
        /// </summary>
        public enum CheckURLTypeCode
        {
            /// <summary>
            /// http/httpsのスキームを持つ絶対URLであること
            /// </summary>
            RequireScheme = 1,
        }

        /// <summary>
        /// 正規表現に一致するか調べます。
        /// </summary>
        public static bool RegularExpression(string inInput, string inPattern, bool inIgnoreCase)
        {
            // Regex.IsMatch is unanchored, so the pattern may match anywhere in the input unless
            // it carries its own ^ and $.
            return Regex.IsMatch(inInput, inPattern, inIgnoreCase ? RegexOptions.IgnoreCase : RegexOptions.None);
        }

        /// <summary>
        /// 2つの文字列配列が要素ごとに等しいか調べます。
        /// </summary>
        public static bool CompareStrings(string[] inStrings1, string[] inStrings2)
        {
            if (inStrings1 == null || inStrings2 == null)
            {
                // Two null arrays count as equal; a null array against a non-null one is unequal.
                return inStrings1 == inStrings2;
            }
            if (inStrings1.Length != inStrings2.Length)
            {
                return false;
            }
            for (int index = 0; index < inStrings1.Length; index++)
            {
                // Each pair is compared ordinally and case-sensitively; a null element equals only
                // another null.
                if (inStrings1[index] != inStrings2[index])
                {
                    return false;
                }
            }
            return true;
        }
    }
}
