using System;

namespace lorrevia.com.UCS.Common
{
    /// <summary>
    /// 名前解決できなかったことを表す例外
    /// </summary>
    public class DNSRecoveryException : Exception
    {
        /// <summary>
        /// DNSRecoveryExceptionを生成します。
        /// </summary>
        public DNSRecoveryException(string inMessage)
            : base(inMessage)
        {
        }
    }
}
