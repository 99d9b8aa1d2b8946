/*
 * Proxy settings for the HTTP watch, kept in their own INI file through INIWebProxyBase. When that
 * file does not exist yet, every proxy field is seeded from the general INIWebProxy settings.
 */
using lorrevia.com.Bridge.Common;
using lorrevia.com.UCS.Common;

namespace lorrevia.com.UCS.Watch
{
    #region INIWebProxy_HttpWatch
    public class INIWebProxy_HttpWatch : INIWebProxyBase
    {
        private const string c_FileName = "UCSWebProxy_HttpWatch.ini";

        public INIWebProxy_HttpWatch()
            : base(UCSEnvironments.SystemCD, c_FileName)
        {
            // When the file exists, the values the base constructor loaded from it stand and
            // nothing is copied. The copy below runs only for a missing file and takes all nine
            // proxy fields.
            if (this.ExitsINIFile == true)
                return;

            INIWebProxy vINIWebProxy = new INIWebProxy();
            base.UseProxyServer = vINIWebProxy.UseProxyServer;
            base.UseProxyServerSettings = vINIWebProxy.UseProxyServerSettings;
            base.ProxyServerFQDN = vINIWebProxy.ProxyServerFQDN;
            base.ProxyServerPort = vINIWebProxy.ProxyServerPort;
            base.UseProxyDefaultCredential = vINIWebProxy.UseProxyDefaultCredential;
            base.UseProxyClearTextCredential = vINIWebProxy.UseProxyClearTextCredential;
            base.ProxyServerUserCD = vINIWebProxy.ProxyServerUserCD;
            base.ProxyServerUserPassword = vINIWebProxy.ProxyServerUserPassword;
            base.ProxyServerUserDomain = vINIWebProxy.ProxyServerUserDomain;
        }
    }
    #endregion INIWebProxy_HttpWatch
}
