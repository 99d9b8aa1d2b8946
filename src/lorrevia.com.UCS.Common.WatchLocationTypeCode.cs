namespace lorrevia.com.UCS.Common
{
    /// <summary>
    /// 監視位置（INIには数値で保存されます）
    /// </summary>
    public enum WatchLocationTypeCode
    {
        /// <summary>
        /// 補完（既定）
        /// </summary>
        Hokan = 1,
        /// <summary>
        /// サーバー固定値
        /// </summary>
        ServerBridgeINI = 2,
    }
}
