/*
 * Windows service that runs watch tasks listed in its INI settings. OnStart starts a main thread,
 * which waits out a startup delay and then builds TaskRunners for each task: one per watch class,
 * or one for an external program. It then polls every runner at the service watch interval and
 * starts each run on its own thread. OnStop sets the shared stop event, joins the main thread,
 * asks every watch to stop, joins the task threads and calls Finally on each watch. m_TaskRunners
 * is filled on the main thread and read by OnStop only after that thread has ended.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.ServiceProcess;
using System.Threading;
using lorrevia.com.Bridge.Common;
using lorrevia.com.UCS.Common;
using lorrevia.com.UCS.Monitor;
using lorrevia.com.UCS.Resource;
using lorrevia.com.UCS.Watch;

namespace lorrevia.com.UCS.NTService
{
    /// <summary>
    /// 監視サービス。タスク一覧から監視タスクを作り、それぞれの間隔で実行します。
    /// </summary>
    public class UCSWatchSRV : NTServiceBase4UCSGrandService
    {
        /// <summary>
        /// サービス名
        /// </summary>
        public const string c_ServiceName = "UCSWatchSRV";

        /// <summary>
        /// エンドポイント監視のINIファイルで、監視先を1行ずつ持つキー
        /// </summary>
        private const string c_EndpointAddresses = "EndpointAddresses";

        /// <summary>
        /// Passed, together with message numbers, to the logging calls.
        /// </summary>
        private UCSResource m_UCSResource;
        /// <summary>
        /// Set by OnStop. The startup delay and the polling sleep both wait on it, so both end as
        /// soon as stopping begins.
        /// </summary>
        private ManualResetEvent m_StopEvent;
        private Thread m_MainThread;
        /// <summary>
        /// One entry per watch object, so a memory task can add two entries. Built before polling
        /// begins and cleared in OnStop.
        /// </summary>
        private List<TaskRunner> m_TaskRunners;

        /// <summary>
        /// 1つのタスクの実行状態
        /// </summary>
        private class TaskRunner
        {
            public INIWatchTask INIWatchTask;
            public WTCBase WTCBase;
            /// <summary>
            /// Thread of the latest run. A new one is created for each run, and it is replaced only
            /// after the previous one has ended.
            /// </summary>
            public Thread Thread;
            /// <summary>
            /// MinValue makes the first interval check pass, so every task starts on the first
            /// polling round.
            /// </summary>
            public DateTime LastStartTime = DateTime.MinValue;
            /// <summary>
            /// Limits the overrun warning to once per run. It is reset each time the task starts
            /// again.
            /// </summary>
            public bool RuntimeWarned;
            /// <summary>
            /// Non-null only while an external program is running, so the main thread can kill it
            /// on overrun. It stays null for watch classes.
            /// </summary>
            public Process Process;
        }

        /// <summary>
        /// サービスを実行します。
        /// </summary>
        public static void Main()
        {
            // ServiceBase.Run blocks until the service stops.
            ServiceBase.Run(new UCSWatchSRV());
        }

        /// <summary>
        /// UCSWatchSRVを生成します。
        /// </summary>
        public UCSWatchSRV()
            : base(new UCSResource(c_ServiceName))
        {
            this.ServiceName = c_ServiceName;
            m_UCSResource = (UCSResource)this.BRGLogWriter.Resource;
            m_StopEvent = new ManualResetEvent(false);
            m_TaskRunners = new List<TaskRunner>();
        }

        /// <summary>
        /// 開始：タスクを作って実行するスレッドを開始します。
        /// </summary>
        protected override void OnStart(string[] args)
        {
            // Reset so that a start after an earlier OnStop does not find the event still set and
            // exit at once.
            m_StopEvent.Reset();
            m_MainThread = new Thread(doMain);
            // OnStart returns at once. All setup, including the startup delay, happens on this
            // thread.
            m_MainThread.Start();
        }

        /// <summary>
        /// 停止：各タスクに停止を要求し、実行中のタスクを待って終了処理をします。
        /// </summary>
        protected override void OnStop()
        {
            m_StopEvent.Set();
            // The event is set before the join so the main thread leaves its wait. After the join,
            // no new task thread can start and m_TaskRunners stops changing while the loops below
            // run.
            m_MainThread.Join();
            foreach (TaskRunner runner in m_TaskRunners)
            {
                if (runner.WTCBase != null)
                {
                    // Stop is requested on every watch before any thread is joined, so running
                    // watches can wind down together rather than one after another.
                    runner.WTCBase.StopRequest();
                }
            }
            foreach (TaskRunner runner in m_TaskRunners)
            {
                if (runner.Thread != null)
                {
                    // Waits for each task's current run. An external program is not killed here,
                    // so this waits until it exits.
                    runner.Thread.Join();
                }
            }
            foreach (TaskRunner runner in m_TaskRunners)
            {
                // Each runner has its own try, so a failure in one Finally does not skip cleanup
                // and logging for the rest. Message 9100 is logged for EXE runners too, even
                // though they have no watch object.
                try
                {
                    if (runner.WTCBase != null)
                    {
                        runner.WTCBase.Finally();
                    }
                    WriteInformationMessage(runner.INIWatchTask.TaskName, INIAgentENV.OwnerCD, m_UCSResource, 9100, new string[] { runner.INIWatchTask.TaskCD });
                }
                catch (Exception ex)
                {
                    WriteExceptionMessage(runner.INIWatchTask.TaskName, INIAgentENV.OwnerCD, ex);
                }
            }
            // Cleared so that a later OnStart builds the list afresh instead of adding duplicates.
            m_TaskRunners.Clear();
            WriteInformationMessage(c_ServiceName, INIAgentENV.OwnerCD, m_UCSResource, 9000, new string[] { });
        }

        private void doMain()
        {
            try
            {
                // Right after boot the other services need longer before the checks give sound results.
                INIWatchSRV iniWatchSRV = new INIWatchSRV();
                // The uint cast keeps the tick count from reading as negative after
                // Environment.TickCount wraps, at about 24.9 days. The boot wait also serves as
                // the threshold: with a boot wait of 300 s and 90 s of uptime, the service waits
                // 300 s; with 400 s of uptime it uses the quick wait.
                long upSeconds = (uint)Environment.TickCount / 1000;
                int waitSeconds = upSeconds < iniWatchSRV.ServiceStartWaitSeconds_Boot ? iniWatchSRV.ServiceStartWaitSeconds_Boot : iniWatchSRV.ServiceStartWaitSeconds_Quick;
                // Returns true if stop is signalled during the delay, in which case no task is
                // ever created.
                if (m_StopEvent.WaitOne(waitSeconds * 1000))
                {
                    return;
                }

                WriteInformationMessage(c_ServiceName, INIAgentENV.OwnerCD, m_UCSResource, 1000, new string[] { });
                // A task whose setup throws is logged and left out, and the other tasks are still
                // built.
                foreach (INIWatchTask iniWatchTask in iniWatchSRV.INIWatchTasks.INIWatchTaskList)
                {
                    try
                    {
                        doCreateTaskRunners(iniWatchSRV, iniWatchTask);
                    }
                    catch (Exception ex)
                    {
                        WriteExceptionMessage(iniWatchTask.TaskName, INIAgentENV.OwnerCD, ex);
                    }
                }

                // WaitOne(0) only checks the event and does not block.
                while (!m_StopEvent.WaitOne(0))
                {
                    foreach (TaskRunner runner in m_TaskRunners)
                    {
                        doCheckTaskRunner(runner);
                    }
                    // The result is ignored because the loop condition checks the event again.
                    // Since runs start only on these rounds, a start can lag its interval by up to
                    // one service watch interval.
                    m_StopEvent.WaitOne(iniWatchSRV.ServiceWatchIntervalSeconds * 1000);
                }
            }
            catch (Exception ex)
            {
                WriteExceptionMessage(c_ServiceName, INIAgentENV.OwnerCD, ex);
            }
        }

        private void doCreateTaskRunners(INIWatchSRV inINIWatchSRV, INIWatchTask inINIWatchTask)
        {
            string ownerCD = INIAgentENV.OwnerCD;
            List<WTCBase> wtcBases = new List<WTCBase>();
            // An EXE task gets a single null watch. That null later makes doRunTask start the
            // program at ModulePath.
            if (inINIWatchTask.ModuleType == INIWatchTask.ModuleTypeCode.EXE)
            {
                wtcBases.Add(null);
            }
            else
            {
                switch (inINIWatchTask.WatchDLLType)
                {
                    case INIWatchTask.WatchDLLTypeCode.UCSPingWatch:
                        INIPingWatch iniPingWatch = new INIPingWatch();
                        // Ping and HTTP read their endpoint rows in the non-TCP layout. Only the
                        // TCP-port watch passes true.
                        wtcBases.Add(new WTCPing(inINIWatchSRV, inINIWatchTask, iniPingWatch, doGetEndpointOwner(iniPingWatch.INIFile, false), this, ownerCD));
                        break;
                    case INIWatchTask.WatchDLLTypeCode.UCSHttpWatch:
                        INIHttpWatch iniHttpWatch = new INIHttpWatch();
                        wtcBases.Add(new WTCHttp(inINIWatchSRV, inINIWatchTask, iniHttpWatch, doGetEndpointOwner(iniHttpWatch.INIFile, false), this, ownerCD));
                        break;
                    case INIWatchTask.WatchDLLTypeCode.UCSTCPPortWatch:
                        INITCPPortWatch iniTCPPortWatch = new INITCPPortWatch();
                        wtcBases.Add(new WTCTCPPort(inINIWatchSRV, inINIWatchTask, iniTCPPortWatch, doGetEndpointOwner(iniTCPPortWatch.INIFile, true), this, ownerCD));
                        break;
                    case INIWatchTask.WatchDLLTypeCode.UCSServiceWatch:
                        wtcBases.Add(new WTCService(inINIWatchSRV, inINIWatchTask, this, ownerCD));
                        break;
                    case INIWatchTask.WatchDLLTypeCode.UCSProcessWatch:
                        wtcBases.Add(new WTCProcess(inINIWatchSRV, inINIWatchTask, this, ownerCD));
                        break;
                    case INIWatchTask.WatchDLLTypeCode.UCSDiskSpaceWatch:
                        wtcBases.Add(new WTCDiskSpace(inINIWatchSRV, inINIWatchTask, this, ownerCD));
                        break;
                    case INIWatchTask.WatchDLLTypeCode.UCSDiskBusyWatch:
                        wtcBases.Add(new WTCDiskBusy(inINIWatchSRV, inINIWatchTask, this, ownerCD));
                        break;
                    case INIWatchTask.WatchDLLTypeCode.UCSCPUBusyWatch:
                        wtcBases.Add(new WTCCPUBusy(inINIWatchSRV, inINIWatchTask, this, ownerCD));
                        break;
                    case INIWatchTask.WatchDLLTypeCode.UCSMemoryWatch:
                        // The memory task can produce two runners, one for physical and one for
                        // virtual memory. If both flags are off it produces none, and no start
                        // message is logged for it.
                        if (INIMemoryWatch.WatchPhysical)
                        {
                            wtcBases.Add(new WTCMemory_Physical(inINIWatchSRV, inINIWatchTask, this, ownerCD));
                        }
                        if (INIMemoryWatch.WatchVirtual)
                        {
                            wtcBases.Add(new WTCMemory_Virtual(inINIWatchSRV, inINIWatchTask, this, ownerCD));
                        }
                        break;
                    case INIWatchTask.WatchDLLTypeCode.UCSNetworkBusyWatch:
                        wtcBases.Add(new WTCNetworkBusy(inINIWatchSRV, inINIWatchTask, this, ownerCD));
                        break;
                    case INIWatchTask.WatchDLLTypeCode.UCSPerformanceMonitorWatch:
                        wtcBases.Add(new WTCPerformanceMonitor(inINIWatchSRV, inINIWatchTask, this, ownerCD));
                        break;
                    default:
                        // The text-log and SQL Server checks have no task class in this program.
                        WriteWarningMessage(inINIWatchTask.TaskName, ownerCD, m_UCSResource, 1200, new string[] { inINIWatchTask.TaskCD, inINIWatchTask.WatchDLLType.ToString() });
                        // Returns before the loop below, so a task of an unknown type adds no
                        // runner.
                        return;
                }
            }

            foreach (WTCBase wtcBase in wtcBases)
            {
                if (wtcBase != null)
                {
                    // Initialize runs before the runner is added. If it throws, this runner and
                    // any later ones for the same task are skipped, while runners already added
                    // for that task stay.
                    wtcBase.Initialize();
                }
                m_TaskRunners.Add(new TaskRunner { INIWatchTask = inINIWatchTask, WTCBase = wtcBase });
                WriteInformationMessage(inINIWatchTask.TaskName, ownerCD, m_UCSResource, 1100, new string[] { inINIWatchTask.TaskCD });
            }
        }

        /// <summary>
        /// エンドポイント監視のINIファイルの EndpointAddresses から、この機械のオーナーの監視先を作ります。
        /// Ping・HTTP: NodeID, ForDisplayEndpoint, ForUseEndpoint[, UseHTTPUserAgent, RecoveryType, CheckFQDNType, HttpAutoRedirectType, MaximumAutoRedirections]
        /// TCPポート: NodeID, ForDisplayEndpoint, FQDN, PortNumber[, RecoveryType, CheckFQDNType]
        /// </summary>
        private EndpointOwner doGetEndpointOwner(INIFile inINIFile, bool inTCPPort)
        {
            EndpointOwner endpointOwner = new EndpointOwner(INIAgentENV.OwnerID, INIAgentENV.OwnerCD);
            foreach (string row in inINIFile[c_EndpointAddresses].Params)
            {
                CSV csv = new CSV(row);
                // Each row is padded to eight items with empty strings, so missing optional
                // columns read as empty rather than out of range, and columns past the eighth are
                // ignored. For example, a Ping row "n1,Site,host" gets items 3 to 7 empty.
                string[] items = new string[8];
                for (int index = 0; index < items.Length; index++)
                {
                    items[index] = index < csv.Items.Length ? csv[index] : string.Empty;
                }
                if (inTCPPort)
                {
                    // The port has to be a number. int.Parse throws on an empty or bad value, and
                    // that exception reaches doMain's per-task catch, which drops the whole task.
                    endpointOwner.AddAddress(items[0], items[1], new TCPPortInfo(items[2], int.Parse(items[3])),
                        doParseEnum(items[4], DNSRecoveryTypeCode.None), doParseEnum(items[5], CheckMethod.CheckFQDNTypeCode.None));
                }
                else
                {
                    // Empty columns give these defaults: user agent off, recovery and FQDN check
                    // None, redirects followed, and at most 5 redirections. A non-empty user-agent
                    // column must parse as a bool.
                    endpointOwner.AddAddress(items[0], items[1], items[2], items[3].Length != 0 && bool.Parse(items[3]),
                        doParseEnum(items[4], DNSRecoveryTypeCode.None), doParseEnum(items[5], CheckMethod.CheckFQDNTypeCode.None),
                        doParseEnum(items[6], HttpAutoRedirectTypeCode.Follow), items[7].Length == 0 ? 5 : int.Parse(items[7]), null);
                }
            }
            return endpointOwner;
        }

        private static T doParseEnum<T>(string inText, T inDefault) where T : struct
        {
            // An empty string selects the default. Otherwise the name is matched ignoring case,
            // and an unknown name throws.
            return inText.Length == 0 ? inDefault : (T)Enum.Parse(typeof(T), inText, true);
        }

        /// <summary>
        /// 間隔が過ぎて実行中でないタスクを開始し、最大実行時間を過ぎたタスクを警告します（EXEは終了させます）。
        /// </summary>
        private void doCheckTaskRunner(TaskRunner inTaskRunner)
        {
            INIWatchTask task = inTaskRunner.INIWatchTask;
            DateTime now = DateTime.UtcNow;
            // While the previous run is still alive, no new run starts, and the only work done is
            // the overrun check.
            if (inTaskRunner.Thread != null && inTaskRunner.Thread.IsAlive)
            {
                // A limit of 0 or less turns this check off. For example, with a limit of 60 s and
                // a run started 75 s ago, it warns once and, for an EXE, kills the program. A
                // watch-class thread is only reported and keeps running.
                if (task.MaximumRuntimeSeconds > 0 && !inTaskRunner.RuntimeWarned && (now - inTaskRunner.LastStartTime).TotalSeconds > task.MaximumRuntimeSeconds)
                {
                    inTaskRunner.RuntimeWarned = true;
                    WriteWarningMessage(task.TaskName, INIAgentENV.OwnerCD, m_UCSResource, 2100, new string[] { task.TaskCD, task.MaximumRuntimeSeconds.ToString() });
                    // The task thread can set or clear Process at any moment. The local copy makes
                    // sure the null check and Kill act on the same object.
                    Process process = inTaskRunner.Process;
                    if (process != null)
                    {
                        try
                        {
                            process.Kill();
                        }
                        catch (InvalidOperationException)
                        {
                            // The program ended on its own meanwhile.
                        }
                    }
                }
                return;
            }
            // The interval runs from one start to the next. With 300 s and a run that started at 0
            // and took 50 s, the next start comes at the first poll at or after 300 s.
            if ((now - inTaskRunner.LastStartTime).TotalSeconds < task.IntervalSeconds)
            {
                return;
            }
            inTaskRunner.LastStartTime = now;
            inTaskRunner.RuntimeWarned = false;
            // A new thread is made for every run. It captures this runner, so it updates the same
            // object the main thread checks.
            inTaskRunner.Thread = new Thread(() => doRunTask(inTaskRunner));
            inTaskRunner.Thread.Start();
        }

        private void doRunTask(TaskRunner inTaskRunner)
        {
            INIWatchTask task = inTaskRunner.INIWatchTask;
            try
            {
                int returnCode;
                if (inTaskRunner.WTCBase != null)
                {
                    returnCode = inTaskRunner.WTCBase.Watch();
                }
                else
                {
                    // A relative ModulePath is resolved against the service process's current
                    // directory. The program then runs with its own folder as its working
                    // directory.
                    ProcessStartInfo startInfo = new ProcessStartInfo(Path.GetFullPath(task.ModulePath));
                    startInfo.WorkingDirectory = Path.GetDirectoryName(startInfo.FileName);
                    startInfo.UseShellExecute = false;
                    using (Process process = Process.Start(startInfo))
                    {
                        // Exposed so that doCheckTaskRunner can kill the program on overrun. It is
                        // cleared before the using block disposes the Process.
                        inTaskRunner.Process = process;
                        process.WaitForExit();
                        inTaskRunner.Process = null;
                        returnCode = process.ExitCode;
                    }
                }
                // The return value of Watch goes through the same check as a program's exit code.
                // For example, with NormalCodeList {0} and code 2, warning 2000 is logged with the
                // task code and "2".
                if (task.UseReturnCodeCheck && !task.NormalCodeList.Contains(returnCode))
                {
                    WriteWarningMessage(task.TaskName, INIAgentENV.OwnerCD, m_UCSResource, 2000, new string[] { task.TaskCD, returnCode.ToString() });
                }
            }
            catch (Exception ex)
            {
                // Any failure, such as a program file that cannot be started, is logged and ends
                // only this run. The runner starts again after its next interval.
                WriteExceptionMessage(task.TaskName, INIAgentENV.OwnerCD, ex);
            }
        }
    }
}
