/*
 * Disk busy watch task built on WTCBase_Monitor, shaped like the CPU task but sampling
 * PhysicalDisk instances with two counters. The static Install, Uninstall and EnableDiskBusyWatch
 * manage its task entry in INIWatchSRV by task code. Monitor_GetInstances rereads INIDiskBusyWatch
 * and selects instances. Monitor_WriteInstance derives a busy percentage and hands an MNTDiskBusy
 * reading to the instance's StockMonitor. GetPhysicalDiskInstanceMonitor gives callers the
 * automatic instance list without a task object.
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
  /// DISK使用率監視WTCBaseクラス
  /// </summary>
  public class WTCDiskBusy : WTCBase_Monitor
  {
    private const string c_MyTaskCD = "UCSDiskBusyWatch";
    private const string c_MyTaskName = "Disk Busy Watching";

    #region カウンター名

    private const string c_CategoryPhysicalDisk = "PhysicalDisk";
    private const string c_CounterDiskTime = "% Disk Time";
    private const string c_CounterIdleTime = "% Idle Time";

    /// <summary>
    /// CounterMonitors are read by these indexes, so each must equal its counter's position in
    /// s_CounterNames.
    /// </summary>
    private const int c_CounterDiskTime_Index = 0;
    private const int c_CounterIdleTime_Index = 1;

    private static string[] s_CounterNames = new string[] {c_CounterDiskTime, c_CounterIdleTime};

    #endregion


    /// <summary>
    /// WTCDiskBusyがサポートするタスク識別コード
    /// </summary>
    public static string MyTaskCD
    {
      get { return c_MyTaskCD; }
    }

    /// <summary>
    /// WTCDiskBusyのタスク識別名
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
      get
      {
        return MyTaskCD;
      }
    }

    /// <summary>
    /// タスク名称
    /// </summary>
    public override string TaskName
    {
      get
      {
        return MyTaskName;
      }
    }

    /// <summary>
    /// INIWatchSRVのタスクにディスク使用率監視設定を行います。
    /// </summary>
	/// <param name="inINIWatchSRV">INIWatchSRVクラス</param>
    /// <returns>インストールしたINIWatchTaskクラス</returns>
    public static INIWatchTask Install(INIWatchSRV inINIWatchSRV)
    {
      // The task is built against a separately created INIWatchSRV's task collection and then
      // installed into the service passed in.
      INIWatchSRV workINIWatchSRV = new INIWatchSRV();
      INIWatchTask newINIWatchTask = new INIWatchTask(workINIWatchSRV.INIWatchTasks);
      newINIWatchTask.TaskCD = WTCDiskBusy.MyTaskCD;
      newINIWatchTask.TaskName = WTCDiskBusy.MyTaskName;
      newINIWatchTask.ModuleType = INIWatchTask.ModuleTypeCode.DLL;
      newINIWatchTask.WatchDLLType = INIWatchTask.WatchDLLTypeCode.UCSDiskBusyWatch;
      newINIWatchTask.IntervalSeconds = -1;
      newINIWatchTask.UseReturnCodeCheck = true;
      newINIWatchTask.NormalCodeList.Clear();
      // ReturnCodeZero is the only code listed as normal for return code checking.
      newINIWatchTask.NormalCodeList.Add(INIWatchTask.ReturnCodeZero);
      newINIWatchTask.MaximumRuntimeSeconds = -1;
      inINIWatchSRV.InstallTask(newINIWatchTask);
      return newINIWatchTask;
    }

    /// <summary>
    /// INIWatchSRVのタスクからディスク使用率監視タスクを除去します。
    /// </summary>
	/// <param name="inINIWatchSRV">INIWatchSRVクラス</param>
    public static void Uninstall(INIWatchSRV inINIWatchSRV)
    {
      inINIWatchSRV.UninstallTask(c_MyTaskCD);
    }

    /// <summary>
    /// ディスク使用率監視が有効の場合はtrue
    /// </summary>
    /// <returns>ディスク使用率監視が有効の場合はtrue</returns>
    public static bool EnableDiskBusyWatch(INIWatchSRV inINIWatchSRV)
    {
      // Enabled means only that an entry with this task code exists.
      if (inINIWatchSRV.FoundINIWatchTask(WTCDiskBusy.MyTaskCD) == null)
      {
        return false;
      }
      return true;
    }

    /// <summary>
    /// DISK使用率監視WTCBaseクラスを生成します。
    /// </summary>
    /// <param name="inINIWatchSRV">INIWatchSRVクラス</param>
    /// <param name="inINIWatchTask">INIWatchTaskクラス</param>
    /// <param name="inNTServiceBase">実行NTServiceクラス</param>
    /// <param name="inOwnerCD">オーナー識別コード</param>
    public WTCDiskBusy(INIWatchSRV inINIWatchSRV, INIWatchTask inINIWatchTask, NTServiceBase inNTServiceBase, string inOwnerCD)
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
      // Settings are reread on every call, so changes apply from the next cycle.
      INIDiskBusyWatch.Refresh();

      // Unlike the CPU task, automatic mode has no Average switch here and always passes
      // AverageInstanceName.
      if (INIDiskBusyWatch.Automatic)
      {
        // 自動設定
        return InstanceMonitor.GetInstanceMonitors(c_MyTaskCD, c_CategoryPhysicalDisk, s_CounterNames, INIDiskBusyWatch.AverageInstanceName);
      }
      else
      {
        // 手動設定
        List<InstanceMonitor> instanceList = new List<InstanceMonitor>();
        // One monitor per configured disk name; an empty list watches nothing.
        foreach (String diskName in INIDiskBusyWatch.PhysicalDiskNames)
        {
          instanceList.Add(new InstanceMonitor(c_MyTaskCD, c_CategoryPhysicalDisk, diskName, s_CounterNames));
        }
        return instanceList.ToArray();
      }
    }

    /// <summary>
    /// 監視インスタンスを書き込み
    /// </summary>
    /// <param name="inInstanceMonitor">InstanceMonitorクラス</param>
    protected override void Monitor_WriteInstance(InstanceMonitor inInstanceMonitor)
    {
      float busyValue;
      // % Disk Time is used while it is at most 100. Above that, busy becomes 100 minus % Idle
      // Time, so disk time 250 with idle 40 gives 60. A reading of exactly 100 is used as it is.
      if (inInstanceMonitor.CounterMonitors[c_CounterDiskTime_Index].Value <= 100)
      {
        busyValue = inInstanceMonitor.CounterMonitors[c_CounterDiskTime_Index].Value;
      }
      else
      {
        busyValue = 100 - inInstanceMonitor.CounterMonitors[c_CounterIdleTime_Index].Value;
      }

      // The instance name is passed unchanged; unlike the CPU task, the average instance is not
      // renamed.
      MNTDiskBusy monitor = new MNTDiskBusy(WatcherTypeCode.WatchTaskCommon, inInstanceMonitor.LastMonitorTime, inInstanceMonitor.InstanceName, busyValue, inInstanceMonitor.MonitorTime);
      // The first reading goes to the StockMonitor_DiskBusy constructor and stays on the instance;
      // later readings go through StockAndWrite.
      if (inInstanceMonitor.StockMonitor == null)
      {
        inInstanceMonitor.StockMonitor = new StockMonitor_DiskBusy(this, monitor);
      }
      else
      {
        inInstanceMonitor.StockMonitor.StockAndWrite(monitor);
      }
    }

    #endregion WTCBase_Monitor

    /// <summary>
    /// PhysicalDiskのInstanceMonitorを取得します。
    /// </summary>
    public static InstanceMonitor[] GetPhysicalDiskInstanceMonitor()
    {
      // Same arguments as the automatic path, but without calling INIDiskBusyWatch.Refresh first.
      return InstanceMonitor.GetInstanceMonitors(c_MyTaskCD, c_CategoryPhysicalDisk, s_CounterNames, INIDiskBusyWatch.AverageInstanceName);
    }
  }
}
