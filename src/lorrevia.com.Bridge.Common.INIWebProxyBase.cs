/*
 * Keeps proxy settings in an INI file, one key per property of the base class. The constructor
 * notes whether the file existed and then loads it through Refresh. Refresh pulls every key into
 * the properties, using fixed defaults for missing keys. Save pushes every property back into the
 * INI object, then writes the file under the system code given at construction. The same INIFile
 * object is held for the instance's lifetime, so Refresh and Save always act on one file.
 */
namespace lorrevia.com.Bridge.Common
{
    /// <summary>
    /// INIファイルに保存するプロキシ設定（キー名はプロパティ名）
    /// </summary>
    public class INIWebProxyBase : WebProxyInfoBase
    {
        private INIFile m_INIFile;
        private string m_SystemCD;

        /// <summary>
        /// 読み込み時にINIファイルがあったか
        /// </summary>
        public bool ExitsINIFile { get; private set; }

        /// <summary>
        /// INIファイルから読み込みます。
        /// </summary>
        /// <param name="inSystemCD">保存時のシステム識別コード</param>
        /// <param name="inFileName">INIファイル名</param>
        public INIWebProxyBase(string inSystemCD, string inFileName)
        {
            m_SystemCD = inSystemCD;
            m_INIFile = new INIFile(new BRGEnvironments().INIFileFolderPath, inFileName, false);
            // Captured once here, before the first load; later Refresh calls leave it unchanged.
            ExitsINIFile = m_INIFile.INIAttribute.Exists;
            // Must follow the assignments above, because Refresh reads through m_INIFile.
            Refresh();
        }

        /// <summary>
        /// INIファイルから読み直します。
        /// </summary>
        public override void Refresh()
        {
            m_INIFile.Refresh();
            // Missing keys fall back to these defaults: false for every flag, an empty string for
            // text, and 8080 for the port. A new file therefore loads with UseProxyServer false.
            UseProxyServer = m_INIFile["UseProxyServer"].GetBoolSingleValue(false);
            UseProxyServerSettings = m_INIFile["UseProxyServerSettings"].GetBoolSingleValue(false);
            ProxyServerFQDN = m_INIFile["ProxyServerFQDN"].GetStringSingleValue(string.Empty);
            ProxyServerPort = m_INIFile["ProxyServerPort"].GetIntSingleValue(8080);
            UseProxyDefaultCredential = m_INIFile["UseProxyDefaultCredential"].GetBoolSingleValue(false);
            UseProxyClearTextCredential = m_INIFile["UseProxyClearTextCredential"].GetBoolSingleValue(false);
            ProxyServerUserCD = m_INIFile["ProxyServerUserCD"].GetStringSingleValue(string.Empty);
            ProxyServerUserPassword = m_INIFile["ProxyServerUserPassword"].GetStringSingleValue(string.Empty);
            ProxyServerUserDomain = m_INIFile["ProxyServerUserDomain"].GetStringSingleValue(string.Empty);
        }

        /// <summary>
        /// INIファイルに保存します。
        /// </summary>
        public override void Save()
        {
            m_INIFile["UseProxyServer"].SetBoolSingleValue(UseProxyServer);
            m_INIFile["UseProxyServerSettings"].SetBoolSingleValue(UseProxyServerSettings);
            m_INIFile["ProxyServerFQDN"].SetStringSingleValue(ProxyServerFQDN);
            m_INIFile["ProxyServerPort"].SetIntSingleValue(ProxyServerPort);
            m_INIFile["UseProxyDefaultCredential"].SetBoolSingleValue(UseProxyDefaultCredential);
            m_INIFile["UseProxyClearTextCredential"].SetBoolSingleValue(UseProxyClearTextCredential);
            m_INIFile["ProxyServerUserCD"].SetStringSingleValue(ProxyServerUserCD);
            m_INIFile["ProxyServerUserPassword"].SetStringSingleValue(ProxyServerUserPassword);
            m_INIFile["ProxyServerUserDomain"].SetStringSingleValue(ProxyServerUserDomain);
            // Runs after all nine keys are set, so the file receives the full set in one save.
            m_INIFile.Save(m_SystemCD);
        }
    }
}
