namespace lorrevia.com.UCS.Common
{
    /// <summary>
    /// 名前解決に失敗したときの回復方法
    /// </summary>
    public enum DNSRecoveryTypeCode
    {
        /// <summary>
        /// 回復しない
        /// </summary>
        None = 0,
    }
}
