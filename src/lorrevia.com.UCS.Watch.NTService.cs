/*
 * Thin helpers over System.ServiceProcess. One returns every service on this machine. The other
 * searches an array the caller already holds, so a caller can fetch the list once and look up many
 * names in it.
 */
using System;
using System.ServiceProcess;

namespace lorrevia.com.UCS.Watch
{
    /// <summary>
    /// Windowsサービスの一覧と検索
    /// </summary>
    public static class NTService
    {
        /// <summary>
        /// このマシンのすべてのサービスを取得します。
        /// </summary>
        public static ServiceController[] GetServiceControllers()
        {
            return ServiceController.GetServices();
        }

        /// <summary>
        /// サービス名（大小文字無視）でサービスを探します。なければnullです。
        /// </summary>
        public static ServiceController GetServiceController(ServiceController[] inServiceControllers, string inServiceName)
        {
            // The ignoreCase argument is true, so "spooler" matches "Spooler". Array.Find returns
            // the first match, or null when nothing matches.
            return Array.Find(inServiceControllers, controller => string.Compare(controller.ServiceName, inServiceName, true) == 0);
        }
    }
}
