/*
 * CPU usage watch task built on WTCBase_Monitor. The static Install, Uninstall and
 * EnableCPUBusyWatch add, remove and look up its task entry in INIWatchSRV by task code. At run
 * time Monitor_GetInstances rereads INICPUBusyWatch and chooses the processor instances to sample.
 * Monitor_WriteInstance turns each instance's processor time counter into an MNTCPUBusy reading
 * and passes it to the StockMonitor kept on that instance. Initialize and Finally log messages
 * 1000 and 9000.
 */
using System;
using System.Collections.Generic;
using System.Linq;
//
using lorrevia.com.Bridge.Common;
using lorrevia.com.UCS.Monitor;
using lorrevia.com.UCS.Common;
using lorrevia.com.UCS.Resource;

namespace lorrevia.com.UCS.Watch
{
    /// <summary>
    /// CPU使用率監視WTCBaseクラス
    /// </summary>
    public class WTCCPUBusy : WTCBase_Monitor
    {
        /// <summary>
        /// Task code that keys the task entry in Install, Uninstall and EnableCPUBusyWatch, and is
        /// passed to every InstanceMonitor.
        /// </summary>
        private const string c_MyTaskCD = "UCSCPUBusyWatch";
        private const string c_MyTaskName = "CPU Busy Watching";

        /// <summary>
        /// カテゴリープロセッサー
        /// </summary>
        internal const string c_CategoryProcessor = "Processor";

        #region カウンター名

        private const string c_CounterProcessorTime = "% Processor Time";

        #endregion

        #region カウンター配列のインデックス

        /// <summary>
        /// Position of c_CounterProcessorTime inside s_CounterNames. CounterMonitors are read by
        /// this index, so the index and the array must change together.
        /// </summary>
        private const int c_CounterProcessorTime_Index = 0;

        #endregion

        /// <summary>
        /// Counter list passed to every InstanceMonitor this task creates; it holds one counter.
        /// </summary>
        private static string[] s_CounterNames = new string[] { c_CounterProcessorTime };

        /// <summary>
        /// WTCCPUBusyがサポートするタスク識別コード
        /// </summary>
        public static string MyTaskCD
        {
            get { return c_MyTaskCD; }
        }

        /// <summary>
        /// WTCCPUBusyのタスク識別名
        /// </summary>
        public static string MyTaskName
        {
            get { return c_MyTaskName; }
        }

        /// <summary>
        /// タスク識別コード
        /// </summary>
        public override string TaskCD
        {
            get { return MyTaskCD; }
        }

        /// <summary>
        /// タスク名称
        /// </summary>
        public override string TaskName
        {
            get { return MyTaskName; }
        }

        /// <summary>
        /// INIWatchSRVのタスクにCPU使用率監視設定を行います。
        /// </summary>
        /// <param name="inINIWatchSRV">INIWatchSRVクラス</param>
        /// <returns>インストールしたINIWatchTaskクラス</returns>
        public static INIWatchTask Install(INIWatchSRV inINIWatchSRV)
        {
            // The new task is built against the task collection of a separately created
            // INIWatchSRV, then installed into the service passed in, which is the one returned to
            // callers through its task list.
            INIWatchSRV workINIWatchSRV = new INIWatchSRV();
            INIWatchTask newINIWatchTask = new INIWatchTask(workINIWatchSRV.INIWatchTasks);
            newINIWatchTask.TaskCD = WTCCPUBusy.MyTaskCD;
            newINIWatchTask.TaskName = WTCCPUBusy.MyTaskName;
            newINIWatchTask.ModuleType = INIWatchTask.ModuleTypeCode.DLL;
            newINIWatchTask.WatchDLLType = INIWatchTask.WatchDLLTypeCode.UCSCPUBusyWatch;
            newINIWatchTask.IntervalSeconds = -1;
            newINIWatchTask.UseReturnCodeCheck = true;
            newINIWatchTask.NormalCodeList.Clear();
            // With return code checking on, ReturnCodeZero is the only code listed as normal.
            newINIWatchTask.NormalCodeList.Add(INIWatchTask.ReturnCodeZero);
            newINIWatchTask.MaximumRuntimeSeconds = -1;
            inINIWatchSRV.InstallTask(newINIWatchTask);
            return newINIWatchTask;
        }

        /// <summary>
        /// INIWatchSRVのタスクからCPU使用率監視タスクを除去します。
        /// </summary>
        /// <param name="inINIWatchSRV">INIWatchSRVクラス</param>
        public static void Uninstall(INIWatchSRV inINIWatchSRV)
        {
            // Removal uses only the task code.
            inINIWatchSRV.UninstallTask(c_MyTaskCD);
        }

        /// <summary>
        /// CPU使用率監視が有効の場合はtrue
        /// </summary>
        /// <param name="inINIWatchSRV">INIWatchSRVクラス</param>
        /// <returns>CPU使用率監視が有効の場合はtrue</returns>
        public static bool EnableCPUBusyWatch(INIWatchSRV inINIWatchSRV)
        {
            // Enabled means only that a task entry with this code exists; its settings are not
            // examined.
            if (inINIWatchSRV.FoundINIWatchTask(WTCCPUBusy.MyTaskCD) == null)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// WTCCPUBusyクラスを生成します。
        /// </summary>
        /// <param name="inINIWatchSRV">INIWatchSRVクラス</param>
        /// <param name="inINIWatchTask">INIWatchTaskクラス</param>
        /// <param name="inNTServiceBase">実行NTServiceクラス</param>
        /// <param name="inOwnerCD">オーナー識別コード</param>
        public WTCCPUBusy(INIWatchSRV inINIWatchSRV, INIWatchTask inINIWatchTask, NTServiceBase inNTServiceBase, string inOwnerCD)
            : base(inINIWatchSRV, inINIWatchTask, inNTServiceBase, c_MyTaskCD, inOwnerCD)
        { }

        /// <summary>
        /// WTCの初期化
        /// </summary>

        public override void Initialize()
        {
            this.LogWriterForWTC.WriteLogInformationMessage(1000);
        }

        /// <summary>
        /// WTCの終了処理
        /// </summary>
        public override void Finally()
        {
            this.LogWriterForWTC.WriteLogInformationMessage(9000);
        }

        #region WTCBase_Monitor

        /// <summary>
        ///	監視対象InstanceMonitorを取得
        /// </summary>
        protected override InstanceMonitor[] Monitor_GetInstances()
        {
            // Settings are reread on every call, so edits to INICPUBusyWatch apply from the next
            // watch cycle.
            INICPUBusyWatch.Refresh();

            // There are four cases. Automatic with Average calls GetInstanceMonitors with an empty
            // instance name argument, and automatic without it passes AverageInstanceName. Manual
            // with Average builds one monitor for AverageInstanceName, and manual without it
            // builds one per configured CPU name.
            if (INICPUBusyWatch.Automatic)
            {
                // 自動設定
                if (INICPUBusyWatch.Average)
                {
                    // Totalのみ
                    return InstanceMonitor.GetInstanceMonitors(c_MyTaskCD, c_CategoryProcessor, s_CounterNames, string.Empty);
                }
                else
                {
                    return InstanceMonitor.GetInstanceMonitors(c_MyTaskCD, c_CategoryProcessor, s_CounterNames, INICPUBusyWatch.AverageInstanceName);
                }
            }
            else
            {
                // 手動設定
                if (INICPUBusyWatch.Average)
                {
                    InstanceMonitor instanceMonitor = new InstanceMonitor(c_MyTaskCD, c_CategoryProcessor, INICPUBusyWatch.AverageInstanceName, s_CounterNames);
                    return new InstanceMonitor[] { instanceMonitor };
                }
                else
                {
                    List<InstanceMonitor> instanceList = new List<InstanceMonitor>();
                    // An empty CPUNames list yields an empty array, so nothing is watched.
                    foreach (String cpuName in INICPUBusyWatch.CPUNames)
                    {
                        instanceList.Add(new InstanceMonitor(c_MyTaskCD, c_CategoryProcessor, cpuName, s_CounterNames));
                    }
                    return instanceList.ToArray();
                }
            }
        }

        /// <summary>
        /// 監視インスタンスを書き込み
        /// </summary>
        /// <param name="inInstanceMonitor">InstanceMonitorクラス</param>
        protected override void Monitor_WriteInstance(InstanceMonitor inInstanceMonitor)
        {
            String instanceNameWork;
            // The instance named AverageInstanceName is recorded under
            // AverageInstanceName4MonitorData; every other instance keeps its own name.
            if (inInstanceMonitor.InstanceName == INICPUBusyWatch.AverageInstanceName)
            {
                instanceNameWork = INICPUBusyWatch.AverageInstanceName4MonitorData;
            }
            else
            {
                instanceNameWork = inInstanceMonitor.InstanceName;
            }

            // The reading spans LastMonitorTime to MonitorTime and takes its value from the
            // processor time counter at c_CounterProcessorTime_Index.
            MNTCPUBusy monitor = new MNTCPUBusy(WatcherTypeCode.WatchTaskCommon, inInstanceMonitor.LastMonitorTime, instanceNameWork, inInstanceMonitor.CounterMonitors[c_CounterProcessorTime_Index].Value, inInstanceMonitor.MonitorTime);
            // The first reading goes to the StockMonitor_CPUBusy constructor, and the monitor it
            // creates stays on the instance; later readings go through StockAndWrite.
            if (inInstanceMonitor.StockMonitor == null)
            {
                inInstanceMonitor.StockMonitor = new StockMonitor_CPUBusy(this, monitor);
            }
            else
            {
                inInstanceMonitor.StockMonitor.StockAndWrite(monitor);
            }
        }

        #endregion WTCBase_Monitor
    }
}
