namespace lorrevia.com.UCS.Monitor
{
    /// <summary>
    /// 監視記録を作った監視の種別
    /// </summary>
    public enum WatcherTypeCode
    {
        /// <summary>
        /// ローカルのオブジェクト（プロセス、サービス、カスタムカウンタ）
        /// </summary>
        Local = 10,
        /// <summary>
        /// CPU・ディスク・ネットワークの共通監視タスク
        /// </summary>
        WatchTaskCommon = 20,
        /// <summary>
        /// メモリ監視
        /// </summary>
        MemoryCheck = 30,
        /// <summary>
        /// HTTP監視
        /// </summary>
        HttpCheck = 40,
        /// <summary>
        /// PING監視
        /// </summary>
        Ping = 50,
        /// <summary>
        /// TCPポート監視
        /// </summary>
        UCSTCPPortWatch = 60,
    }
}
