//
using lorrevia.com.Bridge.Common;

namespace lorrevia.com.UCS.Watch
{
  /// <summary>
  /// プロキシーサーバ情報クラス
  /// </summary>
  public class WebProxyInfo_HttpWatch : WebProxyInfoBase
  {
    /// <summary>
    /// WebProxyInfoクラスを生成し、プロキシーサーバ情報をロードします。
    /// </summary>
    public WebProxyInfo_HttpWatch()
      : base()
    {
      // Values are loaded at construction, so a new object reflects the stored proxy settings at
      // that moment.
      doLoad();
    }

    /// <summary>
    /// Copies nine proxy settings from a fresh INIWebProxy_HttpWatch into the base properties. Save
    /// writes the same nine back, so both lists must change together when a setting is added.
    /// </summary>
    private void doLoad()
    {
      INIWebProxy_HttpWatch iniWebProxy = new INIWebProxy_HttpWatch();

      // コピーで値設定
      UseProxyServer = iniWebProxy.UseProxyServer;
      UseProxyServerSettings = iniWebProxy.UseProxyServerSettings;
      ProxyServerFQDN = iniWebProxy.ProxyServerFQDN;
      ProxyServerPort = iniWebProxy.ProxyServerPort;
      UseProxyDefaultCredential = iniWebProxy.UseProxyDefaultCredential;
      UseProxyClearTextCredential = iniWebProxy.UseProxyClearTextCredential;
      ProxyServerUserCD = iniWebProxy.ProxyServerUserCD;
      ProxyServerUserPassword = iniWebProxy.ProxyServerUserPassword;
      ProxyServerUserDomain = iniWebProxy.ProxyServerUserDomain;
    }

    /// <summary>
    /// プロキシーサーバ情報をリフレッシュします。
    /// </summary>
    public override void Refresh()
    {
      doLoad();
    }

    /// <summary>
    /// プロキシーサーバ情報を保存します。
    /// </summary>
    public override void Save()
    {
      // Every field is overwritten from this object before saving, so a stored value changed since
      // the last load or Refresh is replaced.
      INIWebProxy_HttpWatch iniWebProxy = new INIWebProxy_HttpWatch();

      iniWebProxy.UseProxyServer = UseProxyServer;
      iniWebProxy.UseProxyServerSettings = UseProxyServerSettings;
      iniWebProxy.ProxyServerFQDN = ProxyServerFQDN;
      iniWebProxy.ProxyServerPort = ProxyServerPort;
      iniWebProxy.UseProxyDefaultCredential = UseProxyDefaultCredential;
      iniWebProxy.UseProxyClearTextCredential = UseProxyClearTextCredential;
      iniWebProxy.ProxyServerUserCD = ProxyServerUserCD;
      iniWebProxy.ProxyServerUserPassword = ProxyServerUserPassword;
      iniWebProxy.ProxyServerUserDomain = ProxyServerUserDomain;

      // Only this call persists the values; setting the properties alone stores nothing.
      iniWebProxy.Save();
    }
  }
}
