/*
 * Watches network interface throughput. On each run it lists the interfaces to monitor, either
 * every instance of the network interface category or the NIC names given in the settings. It then
 * saves one record per interface with current bandwidth and bytes received and sent per second.
 * Instance tracking, sampling and error logging come from WTCBase_Monitor; this class adds the
 * task registration helpers, the instance list and the record writer.
 */
using System.Collections.Generic;
using System.Linq;
using lorrevia.com.Bridge.Common;
using lorrevia.com.UCS.Monitor;

namespace lorrevia.com.UCS.Watch
{
    public class WTCNetworkBusy : WTCBase_Monitor
    {
        private const string c_MyTaskCD = "UCSNetworkBusyWatch";
        private const string c_MyTaskName = "Network Busy Watching";
        private const string c_CategoryNetworkIF = "Network Interface";
        private const string c_CounterBytesReceived = "Bytes Received/sec";
        private const string c_CounterBytesSent = "Bytes Sent/sec";
        private const string c_CounterCurrentBandwidth = "Current Bandwidth";
        /// <summary>
        /// Indexes follow the order of s_CounterNames: bandwidth 0, bytes received 1, bytes sent 2.
        /// </summary>
        private const int c_CounterCurrentBandwidth_Index = 0;
        private const int c_CounterBytesReceived_Index = 1;
        private const int c_CounterBytesSent_Index = 2;
        private static string[] s_CounterNames = new string[] { c_CounterCurrentBandwidth, c_CounterBytesReceived, c_CounterBytesSent };

        public static string MyTaskCD
        {
            get
            {
                return c_MyTaskCD;
            }
        }
        public static string MyTaskName
        {
            get
            {
                return c_MyTaskName;
            }
        }
        public override string TaskCD
        {
            get
            {
                return MyTaskCD;
            }
        }
        public override string TaskName
        {
            get
            {
                return MyTaskName;
            }
        }

        /// <summary>
        /// Installs a task entry with a 900 second interval and return code zero as the only normal
        /// code.
        /// </summary>
        public static INIWatchTask Install(INIWatchSRV inINIWatchSRV)
        {
            INIWatchSRV workINIWatchSRV = new INIWatchSRV();
            INIWatchTask newINIWatchTask = new INIWatchTask(workINIWatchSRV.INIWatchTasks);
            newINIWatchTask.TaskCD = c_MyTaskCD;
            newINIWatchTask.TaskName = c_MyTaskName;
            newINIWatchTask.ModuleType = INIWatchTask.ModuleTypeCode.DLL;
            newINIWatchTask.WatchDLLType = INIWatchTask.WatchDLLTypeCode.UCSNetworkBusyWatch;
            newINIWatchTask.IntervalSeconds = 900;
            newINIWatchTask.UseReturnCodeCheck = true;
            newINIWatchTask.NormalCodeList.Clear();
            newINIWatchTask.NormalCodeList.Add(INIWatchTask.ReturnCodeZero);
            newINIWatchTask.MaximumRuntimeSeconds = -1;

            inINIWatchSRV.InstallTask(newINIWatchTask);
            return newINIWatchTask;
        }
        public static void Uninstall(INIWatchSRV inINIWatchSRV)
        {
            inINIWatchSRV.UninstallTask(c_MyTaskCD);
        }
        /// <summary>
        /// True only when a task with this code is registered.
        /// </summary>
        public static bool EnableNetworkBusyWatch(INIWatchSRV inINIWatchSRV)
        {
            if (inINIWatchSRV.FoundINIWatchTask(c_MyTaskCD) == null)
            {
                return false;
            }
            return true;
        }

        #region Methods
        public WTCNetworkBusy(INIWatchSRV inINIWatchSRV, INIWatchTask inINIWatchTask, NTServiceBase inNTServiceBase, string inOwnerCD)
            : base(inINIWatchSRV, inINIWatchTask, inNTServiceBase, MyTaskCD, inOwnerCD)
        {
        }
        public override void Initialize()
        {
            LogWriterForWTC.WriteLogInformationMessage(1000);
        }
        public override void Finally()
        {
            LogWriterForWTC.WriteLogInformationMessage(9000);
        }
        #endregion

        #region WTCBase_Monitor
        /// <summary>
        /// Settings are reloaded on every run, so a switch between automatic and named interfaces,
        /// or an edited NIC list, takes effect at the next refresh. In named mode each name gets a
        /// new InstanceMonitor every time, and the base refresh keeps the existing entry for names
        /// it already tracks.
        /// </summary>
        protected override InstanceMonitor[] Monitor_GetInstances()
        {
            ININetworkBusyWatch.Refresh();
            if (ININetworkBusyWatch.Automatic == true)
            {
                return InstanceMonitor.GetInstanceMonitors(c_MyTaskCD, c_CategoryNetworkIF, s_CounterNames);
            }
            else
            {
                List<InstanceMonitor> instanceMonitors = new List<InstanceMonitor>();
                foreach (string nicName in ININetworkBusyWatch.NICNames)
                {
                    instanceMonitors.Add(new InstanceMonitor(c_MyTaskCD, c_CategoryNetworkIF, nicName, s_CounterNames));
                }
                return instanceMonitors.ToArray();
            }
        }
        protected override void Monitor_WriteInstance(InstanceMonitor inInstanceMonitor)
        {
            // Bandwidth is cast to long; the per-second byte rates are passed as read.
            MNTNetwork mntNetwork = new MNTNetwork(
                WatcherTypeCode.WatchTaskCommon, inInstanceMonitor.LastMonitorTime,
                inInstanceMonitor.InstanceName,
                (long)inInstanceMonitor.CounterMonitors[c_CounterCurrentBandwidth_Index].Value,
                inInstanceMonitor.CounterMonitors[c_CounterBytesReceived_Index].Value,
                inInstanceMonitor.CounterMonitors[c_CounterBytesSent_Index].Value,
                inInstanceMonitor.MonitorTime);
            // Unlike the memory watchers, each record is saved directly, without a StockMonitor.
            mntNetwork.SaveUCSMonitorFile();
        }
        #endregion
    }
}
