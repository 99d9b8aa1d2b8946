/*
 * Takes a snapshot of a Windows service from a ServiceController when the object is built, stamped
 * with the current time. It copies the service name, display name and status into this object.
 * Later changes in the service do not show up here.
 */
using System.ServiceProcess;
using lorrevia.com.Bridge.Common;

namespace lorrevia.com.UCS.Monitor
{
    /// <summary>
    /// Windowsサービスの状態の記録（生成時のServiceControllerの状態）
    /// </summary>
    public class MNTService : MNTBase
    {
        private string m_ServiceName;
        private string m_DisplayName;

        /// <summary>
        /// サービスの状態
        /// </summary>
        public ServiceControllerStatus ServiceStatus { get; private set; }

        /// <summary>
        /// MNTServiceを生成します。日時は現在日時です。
        /// </summary>
        public MNTService(WatcherTypeCode inWatcherType, ServiceController inServiceController)
            : base(inWatcherType, UTCDateTime.NowDateTime)
        {
            m_ServiceName = inServiceController.ServiceName;
            m_DisplayName = inServiceController.DisplayName;
            ServiceStatus = inServiceController.Status;
        }

        /// <summary>
        /// この読み取りの値
        /// </summary>
        protected override string[] GetValues()
        {
            // ServiceStatus.ToString() gives the enum member's name, such as "Running" or
            // "Stopped", not its number.
            return new string[] { m_ServiceName, m_DisplayName, ServiceStatus.ToString() };
        }
    }
}
