namespace lorrevia.com.UCS.Monitor
{
    /// <summary>
    /// TCPポート監視の宛先
    /// </summary>
    public class TCPPortInfo
    {
        /// <summary>
        /// ホスト
        /// </summary>
        public string FQDN { get; private set; }

        /// <summary>
        /// ポート番号
        /// </summary>
        public int PortNumber { get; private set; }

        /// <summary>
        /// TCPPortInfoを生成します。
        /// </summary>
        public TCPPortInfo(string inFQDN, int inPortNumber)
        {
            FQDN = inFQDN;
            PortNumber = inPortNumber;
        }
    }
}
