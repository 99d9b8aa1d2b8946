/*
 * Collects memory counter samples and saves them as monitor records. WTCMemory holds the memory
 * task code, name and category and the install helpers. On each run WTCBase_Monitor refreshes its
 * list of counter instances, matching the current instances against the kept ones by name, then
 * samples each kept instance and passes it to the subclass writer. WTCMemory_Physical and
 * WTCMemory_Virtual supply their instance and turn the counter values into physical or virtual
 * memory records, which go to a StockMonitor stored on the instance. Failure flags kept per run
 * and per instance make each failure and each recovery log once.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using lorrevia.com.Bridge.Common;
using lorrevia.com.UCS.Monitor;

namespace lorrevia.com.UCS.Watch
{
    public class WTCMemory
    {
        private const string c_CategoryMemory = "Memory";
        private const string c_MyTaskCD = "UCSMemoryWatch";
        private const string c_MyTaskName = "Memory Watching";

        public static string CategoryName
        {
            get
            {
                return c_CategoryMemory;
            }
        }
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

        /// <summary>
        /// Builds a task entry with a -1 interval and return code zero as the only normal code, and
        /// installs it in the given server.
        /// </summary>
        public static INIWatchTask Install(INIWatchSRV inINIWatchSRV)
        {
            INIWatchSRV workINIWatchSRV = new INIWatchSRV();
            INIWatchTask newINIWatchTask = new INIWatchTask(workINIWatchSRV.INIWatchTasks);
            newINIWatchTask.TaskCD = c_MyTaskCD;
            newINIWatchTask.TaskName = c_MyTaskName;
            newINIWatchTask.ModuleType = INIWatchTask.ModuleTypeCode.DLL;
            newINIWatchTask.WatchDLLType = INIWatchTask.WatchDLLTypeCode.UCSMemoryWatch;
            newINIWatchTask.IntervalSeconds = -1;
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
        /// True only when a task with the memory task code is registered.
        /// </summary>
        public static bool EnableMemoryWatch(INIWatchSRV inINIWatchSRV)
        {
            if (inINIWatchSRV.FoundINIWatchTask(c_MyTaskCD) == null)
            {
                return false;
            }
            return true;
        }
    }

    public abstract class WTCBase_Monitor : WTCBase
    {
        #region Data
        /// <summary>
        /// Resource set used for this base class's own messages (2000, 2010, 2020, 2021, 2200,
        /// 2900), separate from the subclass messages that are logged without it.
        /// </summary>
        private lorrevia.com.UCS.Resource.UCSResource m_UCSResource;

        /// <summary>
        /// True after a failure to fetch instances has been logged as 2020; the next successful
        /// fetch logs 2021 and clears it.
        /// </summary>
        private bool m_Before2020Message;
        #endregion

        #region Structor
        public WTCBase_Monitor(INIWatchSRV inINIWatchSRV, INIWatchTask inINIWatchTask, NTServiceBase inNTServiceBase, string inTaskCD, string inOwnerCD)
            : base(inINIWatchSRV, inINIWatchTask, inNTServiceBase, inTaskCD, inOwnerCD)
        {
            this.m_UCSResource = new lorrevia.com.UCS.Resource.UCSResource("WTCBase_Monitor");

            this.m_Before2020Message = false;

            this.InstanceMonitorList = new List<InstanceMonitor>();
        }
        #endregion

        #region INI
        protected List<InstanceMonitor> InstanceMonitorList
        {
            get;
            set;
        }
        #endregion

        #region WatchBase
        /// <summary>
        /// Each run refreshes the instance list first and then writes samples for the instances
        /// that remain. Exceptions escape only when IgnoreWatchException is off.
        /// </summary>
        public override int Watch()
        {
            RefreshInstanceMonitor();
            WriteInstanceMonitorList();
            return INIWatchTask.ReturnCodeZero;
        }
        #region RefreshInstanceMonitor
        /// <summary>
        /// Works as mark and sweep. All kept instances are unmarked, each current instance either
        /// marks its match by name or is added as new (log 2000), and the sweep removes unmarked
        /// entries (log 2900) and replaced entries silently. For example, with A and B kept and B
        /// and C current, B is marked, C is added and A is removed. A kept instance whose last
        /// sample failed is swapped for the fresh one, which inherits the failure flag so that its
        /// recovery message still fires once.
        /// </summary>
        protected virtual void RefreshInstanceMonitor()
        {
            InstanceMonitor[] instances;

            foreach (InstanceMonitor instanceMonitor in this.InstanceMonitorList)
            {
                instanceMonitor.Checked = false;
            }

            try
            {
                instances = Monitor_GetInstances();
                if (this.m_Before2020Message == true)
                {
                    LogWriterForWTC.WriteLogWarningMessage(m_UCSResource, 2021);
                    this.m_Before2020Message = false;
                }
            }
            catch (Exception ex)
            {
                if (this.INIWatchSRV.IgnoreWatchException == false)
                {
                    throw ex;
                }

                // With exceptions ignored, the method returns before the sweep, so the kept list
                // stays as it was even though every Checked flag is now false.
                if (this.m_Before2020Message == false)
                {
                    LogWriterForWTC.WriteLogWarningMessage(m_UCSResource, 2020, UserException.GetExceptionMessage(ex));
                    this.m_Before2020Message = true;
                }
                return;
            }

            foreach (InstanceMonitor sourceInstanceMonitor in instances)
            {
                // A stop demand returns before the sweep, so nothing is pruned in this run.
                if (this.StateOfStopDemand)
                {
                    return;
                }

                InstanceMonitor containsInstanceMonitor;
                if (doContainsKey(sourceInstanceMonitor.InstanceName, out containsInstanceMonitor))
                {
                    if (containsInstanceMonitor.BeforeExceptionMessage == true)
                    {
                        sourceInstanceMonitor.SetBeforeExceptionMessage();
                        sourceInstanceMonitor.Checked = true;
                        this.InstanceMonitorList.Add(sourceInstanceMonitor);
                        containsInstanceMonitor.ToRemove = true;
                        continue;
                    }
                    containsInstanceMonitor.Checked = true;
                    continue;
                }

                sourceInstanceMonitor.Checked = true;
                InstanceMonitorList.Add(sourceInstanceMonitor);
                LogWriterForWTC.WriteLogInformationMessage(m_UCSResource, 2000, sourceInstanceMonitor.InstanceName);
            }

            foreach (InstanceMonitor instanceMonitor in this.InstanceMonitorList.ToArray())
            {
                if (this.StateOfStopDemand)
                {
                    return;
                }

                if (instanceMonitor.ToRemove == true)
                {
                    InstanceMonitorList.Remove(instanceMonitor);
                    continue;
                }

                if (instanceMonitor.Checked == false)
                {
                    LogWriterForWTC.WriteLogInformationMessage(m_UCSResource, 2900, instanceMonitor.InstanceName);
                    InstanceMonitorList.Remove(instanceMonitor);
                    continue;
                }
            }
        }
        /// <summary>
        /// Linear search using case-sensitive ordinal string equality; it returns the first entry
        /// with the same name.
        /// </summary>
        private bool doContainsKey(string inInstanceName, out InstanceMonitor outInstanceMonitor)
        {
            outInstanceMonitor = null;

            foreach (InstanceMonitor instanceMonitor in this.InstanceMonitorList)
            {
                if (instanceMonitor.InstanceName == inInstanceName)
                {
                    outInstanceMonitor = instanceMonitor;
                    return true;
                }
            }

            return false;
        }
        #endregion
        #region WriteInstanceMonitor
        protected virtual void WriteInstanceMonitorList()
        {
            foreach (InstanceMonitor instanceMonitor in this.InstanceMonitorList)
            {
                if (this.StateOfStopDemand)
                {
                    return;
                }

                WriteInstanceMonitor(instanceMonitor);
            }
        }
        /// <summary>
        /// Samples the instance; on success it logs recovery 2010 once if the instance had failed
        /// before. On failure it rethrows unless IgnoreWatchException is set; otherwise it logs
        /// 2200 once and sets the flag that also makes the next refresh replace the instance.
        /// </summary>
        protected void WriteInstanceMonitor(InstanceMonitor inInstanceMonitor)
        {
            try
            {
                inInstanceMonitor.Monitor();

                if (inInstanceMonitor.BeforeExceptionMessage == true)
                {
                    LogWriterForWTC.WriteLogWarningMessage(m_UCSResource, 2010, inInstanceMonitor.InstanceName);
                    inInstanceMonitor.ClearBeforeMessage();
                }
            }
            catch (Exception ex)
            {
                if (this.INIWatchSRV.IgnoreWatchException == false)
                {
                    throw ex;
                }

                if (inInstanceMonitor.BeforeExceptionMessage == false)
                {
                    LogWriterForWTC.WriteLogWarningMessage(m_UCSResource, 2200, inInstanceMonitor.InstanceName, UserException.GetExceptionMessage(ex));
                    inInstanceMonitor.SetBeforeExceptionMessage();
                }
                return;
            }

            // The first successful sample after creation only clears JustCreate and writes
            // nothing, so records start with the second successful sample.
            if (inInstanceMonitor.JustCreate == true)
            {
                inInstanceMonitor.JustCreate = false;
                return;
            }

            Monitor_WriteInstance(inInstanceMonitor);
        }
        #endregion
        #endregion

        #region Overridable
        /// <summary>
        /// The writer is called only for a sample that succeeded and is not the first one for its
        /// instance.
        /// </summary>
        protected abstract InstanceMonitor[] Monitor_GetInstances();
        protected abstract void Monitor_WriteInstance(InstanceMonitor inInstanceMonitor);
        #endregion
    }

    public class WTCMemory_Physical : WTCBase_Monitor
    {
        internal const string c_PhysicalMemory = "PhysicalMemory";
        private static string[] s_CounterNames = new string[] { c_AvailableBytes };

        private const string c_AvailableBytes = "Available Bytes";
        /// <summary>
        /// Index into CounterMonitors, matching the position of "Available Bytes" in
        /// s_CounterNames.
        /// </summary>
        private const int c_CounterAvailableBytes_Index = 0;

        #region Methods
        public WTCMemory_Physical(INIWatchSRV inINIWatchSRV, INIWatchTask inINIWatchTask, NTServiceBase inNTServiceBase, string inOwnerCD)
            : base(inINIWatchSRV, inINIWatchTask, inNTServiceBase, inINIWatchTask.TaskCD, inOwnerCD)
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
        protected override InstanceMonitor[] Monitor_GetInstances()
        {
            return InstanceMonitor.GetInstanceMonitors(WTCMemory.MyTaskCD, c_PhysicalMemory, WTCMemory.CategoryName, s_CounterNames);
        }
        /// <summary>
        /// Total memory is read from ComputerInfo on each call and available bytes from the
        /// counter, and both are cast to long. The first record only seeds a new StockMonitor
        /// stored on the instance; later records go through StockAndWrite.
        /// </summary>
        protected override void Monitor_WriteInstance(InstanceMonitor inInstanceMonitor)
        {
            lorrevia.com.UCS.Monitor.MNTPhysicalMemory mntPhysicalMemory;
            Microsoft.VisualBasic.Devices.ComputerInfo computerInfo = new Microsoft.VisualBasic.Devices.ComputerInfo();
            long totalPhysicalMemory = (long)computerInfo.TotalPhysicalMemory;
            long availableBytes = (long)inInstanceMonitor.CounterMonitors[c_CounterAvailableBytes_Index].Value;
            mntPhysicalMemory = new lorrevia.com.UCS.Monitor.MNTPhysicalMemory(
                lorrevia.com.UCS.Monitor.WatcherTypeCode.MemoryCheck,
                inInstanceMonitor.LastMonitorTime,
                totalPhysicalMemory, availableBytes,
                inInstanceMonitor.MonitorTime);

            if (inInstanceMonitor.StockMonitor == null)
            {
                inInstanceMonitor.StockMonitor = new StockMonitor_Memory_Physical(this, mntPhysicalMemory);
                return;
            }
            inInstanceMonitor.StockMonitor.StockAndWrite(mntPhysicalMemory);
        }
        #endregion
    }

    public class WTCMemory_Virtual : WTCBase_Monitor
    {
        internal const string c_VirtualMemory = "VirtualMemory";
        private static string[] s_CounterNames = new string[] { c_CounterCommitLimit, c_CounterCommittedBytes };

        private const string c_CounterCommitLimit = "Commit Limit";
        private const string c_CounterCommittedBytes = "Committed Bytes";
        /// <summary>
        /// Indexes follow the order of s_CounterNames: Commit Limit first, Committed Bytes second.
        /// </summary>
        private const int c_CounterCommitLimit_Index = 0;
        private const int c_CounterCommittedBytes_Index = 1;

        #region Methods
        public WTCMemory_Virtual(INIWatchSRV inINIWatchSRV, INIWatchTask inINIWatchTask, NTServiceBase inNTServiceBase, string inOwnerCD)
            : base(inINIWatchSRV, inINIWatchTask, inNTServiceBase, inINIWatchTask.TaskCD, inOwnerCD)
        {
        }
        /// <summary>
        /// Logs 1100 and 9100, which are distinct from the 1000 and 9000 logged by the physical
        /// watcher.
        /// </summary>
        public override void Initialize()
        {
            LogWriterForWTC.WriteLogInformationMessage(1100);
        }

        public override void Finally()
        {
            LogWriterForWTC.WriteLogInformationMessage(9100);
        }
        #endregion

        #region WTCBase_Monitor
        protected override InstanceMonitor[] Monitor_GetInstances()
        {
            return InstanceMonitor.GetInstanceMonitors(WTCMemory.MyTaskCD, c_VirtualMemory, WTCMemory.CategoryName, s_CounterNames);
        }
        protected override void Monitor_WriteInstance(InstanceMonitor inInstanceMonitor)
        {
            lorrevia.com.UCS.Monitor.MNTVirtualMemory mntVirtualMemory;
            long commitLimit = (long)inInstanceMonitor.CounterMonitors[c_CounterCommitLimit_Index].Value;
            // Available virtual memory is the commit limit minus the committed bytes; for example,
            // 16,000,000,000 − 10,500,000,000 gives 5,500,000,000.
            long availableBytes = commitLimit - (long)inInstanceMonitor.CounterMonitors[c_CounterCommittedBytes_Index].Value;
            mntVirtualMemory = new lorrevia.com.UCS.Monitor.MNTVirtualMemory(
                lorrevia.com.UCS.Monitor.WatcherTypeCode.MemoryCheck,
                inInstanceMonitor.LastMonitorTime,
                commitLimit, availableBytes,
                inInstanceMonitor.MonitorTime);

            // As in the physical writer, the first record seeds a StockMonitor_Memory_Virtual and
            // later records go through StockAndWrite.
            if (inInstanceMonitor.StockMonitor == null)
            {
                inInstanceMonitor.StockMonitor = new StockMonitor_Memory_Virtual(this, mntVirtualMemory);
                return;
            }
            inInstanceMonitor.StockMonitor.StockAndWrite(mntVirtualMemory);
        }
        #endregion
    }
}
