/*
 * Parses a URL, or resolves a redirect Location against a base URL, and under RequireScheme
 * accepts only absolute http or https addresses. Both CheckURL overloads share doCheckScheme and
 * hand out the resulting Uri only when the result is Normal.
 */
using System;

namespace lorrevia.com.Bridge.Common
{
    /// <summary>
    /// URLを使えるサーバーポートの検査
    /// </summary>
    public class CheckServerPort
    {
        /// <summary>
        /// URL検査の結果
        /// </summary>
        public enum CheckURLResult
        {
            /// <summary>
            /// 正常
            /// </summary>
            Normal = 0,
            /// <summary>
            /// URLとして読めない
            /// </summary>
            InvalidFormat = 1,
            /// <summary>
            /// http/httpsの絶対URLでない
            /// </summary>
            InvalidScheme = 2,
        }

        /// <summary>
        /// URLを検査し、正常ならUriを返します。
        /// </summary>
        public static CheckURLResult CheckURL(string inURL, CheckServerPort inCheckServerPort, CheckMethod.CheckURLTypeCode inCheckURLType, out Uri outURL)
        {
            outURL = null;
            Uri url;
            // RelativeOrAbsolute lets a relative string parse here, so RequireScheme then reports
            // it as InvalidScheme rather than InvalidFormat.
            if (!Uri.TryCreate(inURL, UriKind.RelativeOrAbsolute, out url))
            {
                return CheckURLResult.InvalidFormat;
            }
            CheckURLResult result = doCheckScheme(url, inCheckURLType);
            if (result == CheckURLResult.Normal)
            {
                outURL = url;
            }
            return result;
        }

        /// <summary>
        /// リダイレクト先（相対でもよい）を現在のURLから解決して検査し、正常ならrefURLに入れます。
        /// </summary>
        public static CheckURLResult CheckURL(Uri inBaseURL, string inLocation, CheckServerPort inCheckServerPort, CheckMethod.CheckURLTypeCode inCheckURLType, ref Uri refURL)
        {
            Uri url;
            if (inLocation == null || !Uri.TryCreate(inBaseURL, inLocation, out url))
            {
                return CheckURLResult.InvalidFormat;
            }
            CheckURLResult result = doCheckScheme(url, inCheckURLType);
            if (result == CheckURLResult.Normal)
            {
                // On any failure refURL keeps its previous value, so a caller following redirects
                // still holds the last accepted URL.
                refURL = url;
            }
            return result;
        }

        private static CheckURLResult doCheckScheme(Uri inURL, CheckMethod.CheckURLTypeCode inCheckURLType)
        {
            if (inCheckURLType == CheckMethod.CheckURLTypeCode.RequireScheme)
            {
                if (!inURL.IsAbsoluteUri || (inURL.Scheme != Uri.UriSchemeHttp && inURL.Scheme != Uri.UriSchemeHttps))
                {
                    return CheckURLResult.InvalidScheme;
                }
            }
            // Any check type other than RequireScheme skips the scheme test.
            return CheckURLResult.Normal;
        }
    }
}
