namespace lorrevia.com.UCS.Monitor
{
    /// <summary>
    /// 監視記録の状態
    /// </summary>
    public enum WatcherStatusCode
    {
        /// <summary>
        /// 良好
        /// </summary>
        Status100_Good = 100,
        /// <summary>
        /// 異常条件に当たった
        /// </summary>
        Status900_Bad = 900,
    }
}
