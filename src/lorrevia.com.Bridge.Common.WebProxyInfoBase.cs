namespace lorrevia.com.Bridge.Common
{
    /// <summary>
    /// HttpCheckに渡すプロキシ設定。派生クラスが自分の保存先から読み書きします。
    /// </summary>
    public abstract class WebProxyInfoBase
    {
        /// <summary>
        /// プロキシを使うか
        /// </summary>
        public bool UseProxyServer { get; set; }

        /// <summary>
        /// 指定のプロキシを使うか（falseならシステムのプロキシ）
        /// </summary>
        public bool UseProxyServerSettings { get; set; }

        /// <summary>
        /// プロキシのホスト
        /// </summary>
        public string ProxyServerFQDN { get; set; }

        /// <summary>
        /// プロキシのポート
        /// </summary>
        public int ProxyServerPort { get; set; }

        /// <summary>
        /// 既定の資格情報で認証するか
        /// </summary>
        public bool UseProxyDefaultCredential { get; set; }

        /// <summary>
        /// ユーザー・パスワード・ドメインで認証するか
        /// </summary>
        public bool UseProxyClearTextCredential { get; set; }

        /// <summary>
        /// プロキシのユーザー
        /// </summary>
        public string ProxyServerUserCD { get; set; }

        /// <summary>
        /// プロキシのパスワード
        /// </summary>
        public string ProxyServerUserPassword { get; set; }

        /// <summary>
        /// プロキシのユーザーのドメイン
        /// </summary>
        public string ProxyServerUserDomain { get; set; }

        /// <summary>
        /// WebProxyInfoBaseを生成します。
        /// </summary>
        protected WebProxyInfoBase()
        {
        }

        /// <summary>
        /// 保存先から読み直します。
        /// </summary>
        public abstract void Refresh();

        /// <summary>
        /// 保存先に書きます。
        /// </summary>
        public abstract void Save();
    }
}
