/*
 * Turns performance counter readings into monitor records and decides when those records are
 * written to monitor files. InstanceMonitor stands for one instance of a performance counter
 * category. GetInstanceMonitors makes one for a single-instance category and one per listed
 * instance for a multi-instance category. Monitor builds a CounterMonitor per counter name and
 * polls them. StockMonitorBase takes successive MNTBase_WithStatus records through StockAndWrite
 * and, from their status, the time since the last write and a SaveDateTime prefix, keeps them in
 * memory, merges them or saves them. Subclasses supply the write intervals, an instance name and a
 * status check that tries node-level error conditions before owner-level ones.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text;
using System.Threading;
using lorrevia.com.Bridge.Common;
using lorrevia.com.UCS.Central;
using lorrevia.com.UCS.Common;
using lorrevia.com.UCS.Customize;
using lorrevia.com.UCS.Monitor;

namespace lorrevia.com.UCS.Watch {
  /// <summary>
  /// Holds the task codes, the category, the instance and the counter names for one monitored
  /// instance, plus flags a caller sets and reads between polling rounds.
  /// </summary>
  public class InstanceMonitor {
    private string m_TaskCD;
    private string m_TaskSubCD;
    private PerformanceCounterCategoryType m_PerformanceCounterCategory;
    private string m_CategoryName;
    private string m_InstanceName;
    private string[] m_CounterNames;
    /// <summary>
    /// Stays null until the first Monitor call, and is set back to null by
    /// SetBeforeExceptionMessage so the next Monitor rebuilds it.
    /// </summary>
    private CounterMonitor[] m_CounterMonitors;
    private bool m_BeforeExceptionMessage;
    private bool m_Checked;
    private StockMonitorBase m_StockMonitor;
    /// <summary>
    /// Starts true for every new instance and changes only through the JustCreate setter.
    /// </summary>
    private bool m_JustCreate;
    private bool m_ToRemove;
    public string TaskCD { get { return this.m_TaskCD; } }
    public string TaskSubCD { get { return this.m_TaskSubCD; } }
    public PerformanceCounterCategoryType PerformanceCounterCategory { get { return this.m_PerformanceCounterCategory; } }
    public string CategoryName { get { return this.m_CategoryName; } }
    public string InstanceName {
      get {
        // For the memory task, the physical and virtual sub codes report their fixed memory name
        // instead of the stored instance name; any other sub code falls through to m_InstanceName.
        if (this.m_TaskCD == WTCMemory.MyTaskCD) {
          if (this.m_TaskSubCD == WTCMemory_Physical.c_PhysicalMemory) { return WTCMemory_Physical.c_PhysicalMemory; }
          if (this.m_TaskSubCD == WTCMemory_Virtual.c_VirtualMemory) { return WTCMemory_Virtual.c_VirtualMemory; }
        }
        return this.m_InstanceName;
      }
    }
    public string[] CounterNames { get { return this.m_CounterNames; } }
    public CounterMonitor[] CounterMonitors { get { return this.m_CounterMonitors; } }
    /// <summary>
    /// Reads the first CounterMonitor, so it throws before Monitor has run, after
    /// SetBeforeExceptionMessage, or when there are no counter names.
    /// </summary>
    public UTCDateTime MonitorTime { get { return this.m_CounterMonitors[0].MonitorTime; } }
    public UTCDateTime LastMonitorTime { get { return this.m_CounterMonitors[0].LastMonitorTime; } }
    public void ClearBeforeMessage() { this.m_BeforeExceptionMessage = false; }
    public bool BeforeExceptionMessage { get { return this.m_BeforeExceptionMessage; } }
    /// <summary>
    /// Besides setting the flag, this drops the counter monitors, so the next Monitor call creates
    /// fresh CounterMonitor objects and sleeps again before polling.
    /// </summary>
    public void SetBeforeExceptionMessage() { this.m_BeforeExceptionMessage = true; this.m_CounterMonitors = null; }
    public bool Checked { get { return this.m_Checked; } set { this.m_Checked = value; } }
    public StockMonitorBase StockMonitor { get { return this.m_StockMonitor; } set { this.m_StockMonitor = value; } }
    public bool JustCreate { get { return this.m_JustCreate; } set { this.m_JustCreate = value; } }
    public bool ToRemove { get { return this.m_ToRemove; } set { this.m_ToRemove = value; } }
    public object Option { get; set; }
    /// <summary>
    /// Uses an empty sub code, which never matches the memory sub codes in InstanceName.
    /// </summary>
    public InstanceMonitor(string inTaskCD, string inCategoryName, string inInstanceName, string[] inCounterNames)
      : this(inTaskCD, string.Empty, inCategoryName, inInstanceName, inCounterNames) { }
    public InstanceMonitor(string inTaskCD, string inTaskSubCD, string inCategoryName, string inInstanceName, string[] inCounterNames) {
      // The category type comes only from whether an instance name was given: "" gives
      // SingleInstance and any other text gives MultiInstance.
      if (inInstanceName.Length == 0) { this.m_PerformanceCounterCategory = PerformanceCounterCategoryType.SingleInstance; }
      else { this.m_PerformanceCounterCategory = PerformanceCounterCategoryType.MultiInstance; }
      this.m_TaskCD = inTaskCD;
      this.m_TaskSubCD = inTaskSubCD;
      this.m_CategoryName = inCategoryName;
      this.m_InstanceName = inInstanceName;
      this.m_CounterNames = inCounterNames;
      this.m_BeforeExceptionMessage = false;
      this.m_Checked = false;
      this.m_StockMonitor = null;
      this.m_JustCreate = true;
      this.m_ToRemove = false;
      this.Option = null;
    }
    /// <summary>
    /// On the first call, or the first after SetBeforeExceptionMessage, creates one CounterMonitor
    /// per counter name in array order and waits one default service interval before polling. Later
    /// calls poll the existing monitors at once.
    /// </summary>
    public void Monitor() {
      if (this.m_CounterMonitors == null) {
        List<CounterMonitor> tmpCounterMonitors = new List<CounterMonitor>();
        foreach (string tmpCounterName in this.m_CounterNames) { tmpCounterMonitors.Add(new CounterMonitor(this, tmpCounterName)); }
        this.m_CounterMonitors = tmpCounterMonitors.ToArray();
        Thread.Sleep(BRGEnvironments.DefaultServiceSleepIntervalMilliSeconds);
      }
      foreach (CounterMonitor tmpCounterMonitor in this.m_CounterMonitors) { tmpCounterMonitor.Monitor(); }
    }
    /// <summary>
    /// These overloads fill the missing sub code and the excluded instance name with empty strings
    /// and call the five-argument version.
    /// </summary>
    public static InstanceMonitor[] GetInstanceMonitors(string inTaskCD, string inCategoryName, string[] inCounterNames) {
      return InstanceMonitor.GetInstanceMonitors(inTaskCD, string.Empty, inCategoryName, inCounterNames, string.Empty);
    }
    public static InstanceMonitor[] GetInstanceMonitors(string inTaskCD, string inTaskSubCD, string inCategoryName, string[] inCounterNames) {
      return InstanceMonitor.GetInstanceMonitors(inTaskCD, inTaskSubCD, inCategoryName, inCounterNames, string.Empty);
    }
    public static InstanceMonitor[] GetInstanceMonitors(string inTaskCD, string inCategoryName, string[] inCounterNames, string inExceptInstanceName) {
      return InstanceMonitor.GetInstanceMonitors(inTaskCD, string.Empty, inCategoryName, inCounterNames, inExceptInstanceName);
    }
    /// <summary>
    /// Asks the system category for its type. Single-instance categories get exactly one monitor
    /// with an empty instance name, multi-instance categories get one per current instance, and any
    /// other type gives an empty array.
    /// </summary>
    public static InstanceMonitor[] GetInstanceMonitors(string inTaskCD, string inTaskSubCD, string inCategoryName, string[] inCounterNames, string inExceptInstanceName) {
      InstanceMonitor[] tmpInstanceMonitors;
      PerformanceCounterCategory tmpPerformanceCounterCategory = new PerformanceCounterCategory(inCategoryName);
      if (tmpPerformanceCounterCategory.CategoryType == PerformanceCounterCategoryType.SingleInstance) {
        tmpInstanceMonitors = new InstanceMonitor[1];
        tmpInstanceMonitors[0] = new InstanceMonitor(inTaskCD, inTaskSubCD, inCategoryName, string.Empty, inCounterNames);
      } else if (tmpPerformanceCounterCategory.CategoryType == PerformanceCounterCategoryType.MultiInstance) {
        tmpInstanceMonitors = InstanceMonitor.doGetInstanceMonitors(inTaskCD, inTaskSubCD, inCategoryName, tmpPerformanceCounterCategory.GetInstanceNames(), inCounterNames, inExceptInstanceName);
      } else {
        tmpInstanceMonitors = new InstanceMonitor[0];
      }
      return tmpInstanceMonitors;
    }
    /// <summary>
    /// Skips any instance whose name equals inExceptInstanceName. For example, instances "_Total"
    /// and "C:" with "_Total" excluded give a single monitor for "C:". With the default empty
    /// exclusion, only an instance named "" would be skipped.
    /// </summary>
    private static InstanceMonitor[] doGetInstanceMonitors(string inTaskCD, string inTaskSubCD, string inCategoryName, string[] inInstanceNames, string[] inCounterNames, string inExceptInstanceName) {
      List<InstanceMonitor> tmpInstanceMonitors = new List<InstanceMonitor>();
      foreach (string tmpInstanceName in inInstanceNames) {
        if (tmpInstanceName == inExceptInstanceName) { continue; }
        tmpInstanceMonitors.Add(new InstanceMonitor(inTaskCD, inTaskSubCD, inCategoryName, tmpInstanceName, inCounterNames));
      }
      return tmpInstanceMonitors.ToArray();
    }
  }
  /// <summary>
  /// Buffers monitor records for one watched item. The constructor saves the first record, and each
  /// later record goes through StockAndWrite, which either holds it, merges it into the pending
  /// record, or saves records to monitor files.
  /// </summary>
  public abstract class StockMonitorBase {
    /// <summary>
    /// The five outcomes CheckMonitorFunction can choose for an incoming record; StockAndWrite acts
    /// on each.
    /// </summary>
    enum MonitorFunction {
      IntervalWrite1,
      IntervalWrite2,
      SwitchWrite,
      Stock1,
      Stock2,
    }
    /// <summary>
    /// Normal number of seconds that must pass since LastWriteTime before the pending record is
    /// written.
    /// </summary>
    public abstract int WriteMonitorIntervalSeconds { get; }
    /// <summary>
    /// Shorter interval used while the last status was not good and ShortIntervalOutputCount is
    /// below WriteMonitorShortIntervalOutputNumber.
    /// </summary>
    public abstract int WriteMonitorIntervalSeconds_Short { get; }
    public abstract int WriteMonitorShortIntervalOutputNumber { get; }
    public abstract string GetInstanceName(MNTBase_WithStatus inMNTBase);
    public abstract void SetWatcherStatus(MNTBase_WithStatus inMNTBase);
    private WTCBase m_WTCBase;
    private string m_InstanceName;
    /// <summary>
    /// OccurredTime of the record most recently saved, used to measure elapsed time in
    /// CheckMonitorFunction.
    /// </summary>
    private UTCDateTime m_LastWriteTime;
    /// <summary>
    /// Pending record that incoming records are merged into; null when nothing is pending, which
    /// makes the next record Stock1.
    /// </summary>
    private MNTBase_WithStatus m_MNTBase;
    /// <summary>
    /// Earlier pending records set aside by IntervalWrite2; they are saved ahead of m_MNTBase on
    /// the next Save.
    /// </summary>
    private List<MNTBase_WithStatus> m_StockMNTBaseList;
    /// <summary>
    /// Good/bad result carried over from the previous decision; it selects the short interval and
    /// triggers the recovery message.
    /// </summary>
    private bool m_LastIsGood;
    private int m_ShortIntervalOutputCount;
    public WTCBase WTCBase { get { return this.m_WTCBase; } }
    public string InstanceName { get { return this.m_InstanceName; } }
    public UTCDateTime LastWriteTime { get { return this.m_LastWriteTime; } set { this.m_LastWriteTime = value; } }
    public MNTBase_WithStatus MNTBase { get { return this.m_MNTBase; } set { this.m_MNTBase = value; } }
    public List<MNTBase_WithStatus> StockMNTBaseList { get { return this.m_StockMNTBaseList; } }
    public bool LastIsGood { get { return this.m_LastIsGood; } set { this.m_LastIsGood = value; } }
    public int ShortIntervalOutputCount { get { return this.m_ShortIntervalOutputCount; } set { this.m_ShortIntervalOutputCount = value; } }
    /// <summary>
    /// Needs a non-null m_MNTBase. Saves the set-aside records in list order, then the pending one,
    /// moves LastWriteTime to the pending record's time and clears both.
    /// </summary>
    public void Save() {
      foreach (MNTBase_WithStatus tmpMNTBase in this.m_StockMNTBaseList) { tmpMNTBase.SaveUCSMonitorFile(); }
      this.m_MNTBase.SaveUCSMonitorFile();
      this.LastWriteTime = this.m_MNTBase.OccurredTime;
      this.m_StockMNTBaseList = new List<MNTBase_WithStatus>();
      this.m_MNTBase = null;
    }
    /// <summary>
    /// Runs GetInstanceName and SetWatcherStatus before any derived constructor body, so overrides
    /// must not depend on fields that a subclass sets in its constructor. The first record is saved
    /// straight away and becomes the time base for later interval checks.
    /// </summary>
    internal StockMonitorBase(WTCBase inWTCBase, MNTBase_WithStatus inMNTBase) {
      this.m_WTCBase = inWTCBase;
      this.m_InstanceName = this.GetInstanceName(inMNTBase);
      this.m_LastWriteTime = inMNTBase.OccurredTime;
      this.m_MNTBase = null;
      this.m_StockMNTBaseList = new List<MNTBase_WithStatus>();
      this.SetWatcherStatus(inMNTBase);
      this.m_LastIsGood = inMNTBase.WatcherStatusIsGood;
      this.m_ShortIntervalOutputCount = 0;
      inMNTBase.SaveUCSMonitorFile();
      // A first record that is not good is reported at once with message 3000.
      if (this.m_LastIsGood == false) { this.WriteMessage3000("Construct"); }
    }
    public void WriteMessage3000(string inFunction) {
      this.WTCBase.WriteMessage3000(this.InstanceName, inFunction);
    }
    public void WriteMessage3010(string inFunction) {
      this.WTCBase.WriteMessage3010(this.InstanceName, inFunction);
    }
    /// <summary>
    /// Evaluates the incoming record's status before choosing what to do. The order matters,
    /// because CheckMonitorFunction can reset or bump ShortIntervalOutputCount as a side effect.
    /// </summary>
    public void StockAndWrite(MNTBase_WithStatus inMNTBase) {
      this.SetWatcherStatus(inMNTBase);
      MonitorFunction tmpMonitorFunction = this.CheckMonitorFunction(inMNTBase);
      if (tmpMonitorFunction == MonitorFunction.Stock1) {
        this.MNTBase = inMNTBase;
      } else if (tmpMonitorFunction == MonitorFunction.Stock2) {
        this.MNTBase.AppendMonitor(inMNTBase);
      } else if (tmpMonitorFunction == MonitorFunction.SwitchWrite) {
        if (this.MNTBase != null) { this.Save(); }
        inMNTBase.SaveUCSMonitorFile();
        this.LastWriteTime = inMNTBase.OccurredTime;
        this.LastIsGood = inMNTBase.WatcherStatusIsGood;
        this.WriteMessage3000(MonitorFunction.SwitchWrite.ToString());
      } else if (tmpMonitorFunction == MonitorFunction.IntervalWrite1) {
        this.MNTBase.AppendMonitor(inMNTBase);
        this.SetWatcherStatus(this.MNTBase);
        if (this.LastIsGood == false && this.MNTBase.WatcherStatusIsGood) { this.WriteMessage3010(MonitorFunction.IntervalWrite1.ToString()); }
        this.LastIsGood = this.MNTBase.WatcherStatusIsGood;
        this.Save();
      } else {
        this.SetWatcherStatus(this.MNTBase);
        if (this.LastIsGood == false && this.MNTBase.WatcherStatusIsGood) { this.WriteMessage3010(MonitorFunction.IntervalWrite2.ToString()); }
        this.StockMNTBaseList.Add(this.MNTBase);
        this.MNTBase = inMNTBase;
        this.LastIsGood = this.MNTBase.WatcherStatusIsGood;
      }
    }
    private MonitorFunction CheckMonitorFunction(MNTBase_WithStatus inMNTBase) {
      // Uses the WatcherStatus code, not WatcherStatusIsGood. Only a previously good state can
      // switch this way, and switching restarts the short-interval count.
      if (this.LastIsGood && inMNTBase.WatcherStatus != WatcherStatusCode.Status100_Good) {
        this.ShortIntervalOutputCount = 0;
        return MonitorFunction.SwitchWrite;
      }
      // With nothing pending the record is just held, whatever its time.
      if (this.MNTBase == null) {
        return MonitorFunction.Stock1;
      }
      bool tmpShortOutput = false;
      int tmpWriteMonitorIntervalSeconds = this.WriteMonitorIntervalSeconds;
      // After a bad state, the first WriteMonitorShortIntervalOutputNumber interval writes use the
      // short interval. For example, with a number of 3 the count goes 0, 1, 2, 3 across three
      // IntervalWrite1 results, and after that the normal interval applies until a SwitchWrite
      // resets it.
      if (this.LastIsGood == false && (this.ShortIntervalOutputCount < this.WriteMonitorShortIntervalOutputNumber)) {
        tmpShortOutput = true;
        tmpWriteMonitorIntervalSeconds = this.WriteMonitorIntervalSeconds_Short;
      }
      // Elapsed seconds since the last write decide between holding and writing. With a 300-second
      // interval and a last write at 10:00:00, a record at 10:04:00 (240 s) is held, and one at
      // 10:05:00 (300 s) is written, since the test is strictly less than.
      if ((inMNTBase.OccurredTime.DateTime - this.LastWriteTime.DateTime).TotalSeconds < tmpWriteMonitorIntervalSeconds) {
        // Compares the first ten characters of SaveDateTime for the new and pending records. Equal
        // prefixes merge; different prefixes set the pending record aside.
        if (inMNTBase.OccurredTime.SaveDateTime.Substring(0, 10) == this.MNTBase.OccurredTime.SaveDateTime.Substring(0, 10)) {
          return MonitorFunction.Stock2;
        } else {
          return MonitorFunction.IntervalWrite2;
        }
      } else {
        // The count only grows when the short interval was actually used for this write.
        if (tmpShortOutput) { this.ShortIntervalOutputCount += 1; }
        return MonitorFunction.IntervalWrite1;
      }
    }
  }
  /// <summary>
  /// Status and naming for custom performance monitor records; intervals come from the
  /// INIPerformanceMonitorWatch instance fetched in the constructor body.
  /// </summary>
  public class StockMonitor_PerformanceMonitor : StockMonitorBase {
    private INIPerformanceMonitorWatch m_INIPerformanceMonitorWatch;
    public StockMonitor_PerformanceMonitor(WTCBase inWTCBase, MNTBase_WithStatus inMNTBase)
      : base(inWTCBase, inMNTBase) {
      // Set only after the base constructor has returned, so the interval properties can be used
      // only on a fully built object.
      this.m_INIPerformanceMonitorWatch = INIPerformanceMonitorWatch.GetInstance();
    }
    public override int WriteMonitorIntervalSeconds { get { return this.m_INIPerformanceMonitorWatch.WriteMonitorIntervalSeconds; } }
    public override int WriteMonitorIntervalSeconds_Short { get { return this.m_INIPerformanceMonitorWatch.WriteMonitorIntervalSeconds_Short; } }
    public override int WriteMonitorShortIntervalOutputNumber { get { return this.m_INIPerformanceMonitorWatch.WriteMonitorShortIntervalOutputNumber; } }
    /// <summary>
    /// Builds "Custom0" for MNTCustom0 records and "Custom1" for any other record, followed by the
    /// five keys in brackets. Keys "a" and "b" with the rest empty give "Custom0[a][b][][][]". A
    /// record that is not an MNTCustomBase makes the cast throw.
    /// </summary>
    public override string GetInstanceName(MNTBase_WithStatus inMNTBase) {
      StringBuilder tmpInstanceName = new StringBuilder();
      MNTCustomBase tmpMNTCustomBase = (MNTCustomBase)inMNTBase;
      if (inMNTBase is MNTCustom0) { tmpInstanceName.Append("Custom0"); }
      else { tmpInstanceName.Append("Custom1"); }
      tmpInstanceName.Append("[" + tmpMNTCustomBase.CustomKey1 + "]");
      tmpInstanceName.Append("[" + tmpMNTCustomBase.CustomKey2 + "]");
      tmpInstanceName.Append("[" + tmpMNTCustomBase.CustomKey3 + "]");
      tmpInstanceName.Append("[" + tmpMNTCustomBase.CustomKey4 + "]");
      tmpInstanceName.Append("[" + tmpMNTCustomBase.CustomKey5 + "]");
      return tmpInstanceName.ToString();
    }
    /// <summary>
    /// With no matching error condition the record counts as good; otherwise the matched condition
    /// decides.
    /// </summary>
    public override void SetWatcherStatus(MNTBase_WithStatus inMNTBase) {
      MNTCustomBase tmpMNTCustomBase = (MNTCustomBase)inMNTBase;
      TBLErrorCondition_Custom tmpTBLErrorCondition_Custom = this.doGetTBLErrorCondition_Custom(tmpMNTCustomBase);
      if (tmpTBLErrorCondition_Custom == null) {
        tmpMNTCustomBase.WatcherStatusIsGood = true;
      } else {
        tmpMNTCustomBase.WatcherStatusIsGood = ErrorCondition_Custom.CheckErrorConditionIsGood(tmpTBLErrorCondition_Custom, tmpMNTCustomBase);
      }
    }
    /// <summary>
    /// Node-level conditions take precedence, and owner-level conditions are searched only when no
    /// node-level one matches the record and its time. The result is null when neither matches.
    /// </summary>
    private TBLErrorCondition_Custom doGetTBLErrorCondition_Custom(MNTCustomBase inMNTCustomBase) {
      TBLErrorCondition_Custom tmpTBLErrorCondition_Custom;
      TBLErrorCondition[] tmpTBLErrorConditions = INIDefineUp.TBLErrorConditions_Node_Custom;
      tmpTBLErrorCondition_Custom = ErrorCondition_Custom.GetErrorCondition(tmpTBLErrorConditions, inMNTCustomBase.OccurredTime, inMNTCustomBase);
      if (tmpTBLErrorCondition_Custom != null) { return tmpTBLErrorCondition_Custom; }
      tmpTBLErrorConditions = INIDefineUp.TBLErrorConditions_Owner_Custom;
      return ErrorCondition_Custom.GetErrorCondition(tmpTBLErrorConditions, inMNTCustomBase.OccurredTime, inMNTCustomBase);
    }
  }
  /// <summary>
  /// Disk busy records; all three intervals are read from the static INIDiskBusyWatch settings on
  /// each access.
  /// </summary>
  public class StockMonitor_DiskBusy : StockMonitorBase {
    public StockMonitor_DiskBusy(WTCBase inWTCBase, MNTBase_WithStatus inMNTBase)
      : base(inWTCBase, inMNTBase) {
    }
    public override int WriteMonitorIntervalSeconds { get { return INIDiskBusyWatch.WriteMonitorIntervalSeconds; } }
    public override int WriteMonitorIntervalSeconds_Short { get { return INIDiskBusyWatch.WriteMonitorIntervalSeconds_Short; } }
    public override int WriteMonitorShortIntervalOutputNumber { get { return INIDiskBusyWatch.WriteMonitorShortIntervalOutputNumber; } }
    /// <summary>
    /// Names the item by drive, for example "Disk[C:]"; the disk space monitor uses the same
    /// format.
    /// </summary>
    public override string GetInstanceName(MNTBase_WithStatus inMNTBase) {
      MNTDiskBusy tmpMNTDiskBusy = (MNTDiskBusy)inMNTBase;
      return "Disk[" + tmpMNTDiskBusy.DriveName + "]";
    }
    /// <summary>
    /// Same null-means-good rule as the other monitors, applied to disk busy conditions.
    /// </summary>
    public override void SetWatcherStatus(MNTBase_WithStatus inMNTBase) {
      MNTDiskBusy tmpMNTDiskBusy = (MNTDiskBusy)inMNTBase;
      TBLErrorCondition_DiskBusy tmpTBLErrorCondition_DiskBusy = this.doGetTBLErrorCondition_DiskBusy(tmpMNTDiskBusy);
      if (tmpTBLErrorCondition_DiskBusy == null) {
        tmpMNTDiskBusy.WatcherStatusIsGood = true;
      } else {
        tmpMNTDiskBusy.WatcherStatusIsGood = ErrorCondition_DiskBusy.CheckErrorConditionIsGood(tmpTBLErrorCondition_DiskBusy, tmpMNTDiskBusy);
      }
    }
    /// <summary>
    /// Node-level disk busy conditions first, then owner-level, null when neither matches.
    /// </summary>
    private TBLErrorCondition_DiskBusy doGetTBLErrorCondition_DiskBusy(MNTDiskBusy inMNTDiskBusy) {
      TBLErrorCondition_DiskBusy tmpTBLErrorCondition_DiskBusy;
      TBLErrorCondition[] tmpTBLErrorConditions = INIDefineUp.TBLErrorConditions_Node_DiskBusy;
      tmpTBLErrorCondition_DiskBusy = ErrorCondition_DiskBusy.GetErrorCondition(tmpTBLErrorConditions, inMNTDiskBusy.OccurredTime, inMNTDiskBusy);
      if (tmpTBLErrorCondition_DiskBusy != null) { return tmpTBLErrorCondition_DiskBusy; }
      tmpTBLErrorConditions = INIDefineUp.TBLErrorConditions_Owner_DiskBusy;
      return ErrorCondition_DiskBusy.GetErrorCondition(tmpTBLErrorConditions, inMNTDiskBusy.OccurredTime, inMNTDiskBusy);
    }
  }
  /// <summary>
  /// Disk space records, with intervals read from the static INIDiskSpaceWatch settings.
  /// </summary>
  public class StockMonitor_DiskSpace : StockMonitorBase {
    public StockMonitor_DiskSpace(WTCBase inWTCBase, MNTBase_WithStatus inMNTBase)
      : base(inWTCBase, inMNTBase) {
    }
    public override int WriteMonitorIntervalSeconds { get { return INIDiskSpaceWatch.WriteMonitorIntervalSeconds; } }
    public override int WriteMonitorIntervalSeconds_Short { get { return INIDiskSpaceWatch.WriteMonitorIntervalSeconds_Short; } }
    public override int WriteMonitorShortIntervalOutputNumber { get { return INIDiskSpaceWatch.WriteMonitorShortIntervalOutputNumber; } }
    public override string GetInstanceName(MNTBase_WithStatus inMNTBase) {
      MNTDiskSpace tmpMNTDiskSpace = (MNTDiskSpace)inMNTBase;
      return "Disk[" + tmpMNTDiskSpace.DriveName + "]";
    }
    /// <summary>
    /// A missing condition means good; otherwise the matched disk space condition decides.
    /// </summary>
    public override void SetWatcherStatus(MNTBase_WithStatus inMNTBase) {
      MNTDiskSpace tmpMNTDiskSpace = (MNTDiskSpace)inMNTBase;
      TBLErrorCondition_DiskSpace tmpTBLErrorCondition_DiskSpace = this.doGetTBLErrorCondition_DiskSpace(tmpMNTDiskSpace);
      if (tmpTBLErrorCondition_DiskSpace == null) {
        tmpMNTDiskSpace.WatcherStatusIsGood = true;
      } else {
        tmpMNTDiskSpace.WatcherStatusIsGood = ErrorCondition_DiskSpace.CheckErrorConditionIsGood(tmpTBLErrorCondition_DiskSpace, tmpMNTDiskSpace);
      }
    }
    /// <summary>
    /// Node-level disk space conditions first, falling back to owner-level ones.
    /// </summary>
    private TBLErrorCondition_DiskSpace doGetTBLErrorCondition_DiskSpace(MNTDiskSpace inMNTDiskSpace) {
      TBLErrorCondition_DiskSpace tmpTBLErrorCondition_DiskSpace;
      TBLErrorCondition[] tmpTBLErrorConditions = INIDefineUp.TBLErrorConditions_Node_DiskSpace;
      tmpTBLErrorCondition_DiskSpace = ErrorCondition_DiskSpace.GetErrorCondition(tmpTBLErrorConditions, inMNTDiskSpace.OccurredTime, inMNTDiskSpace);
      if (tmpTBLErrorCondition_DiskSpace != null) { return tmpTBLErrorCondition_DiskSpace; }
      tmpTBLErrorConditions = INIDefineUp.TBLErrorConditions_Owner_DiskSpace;
      return ErrorCondition_DiskSpace.GetErrorCondition(tmpTBLErrorConditions, inMNTDiskSpace.OccurredTime, inMNTDiskSpace);
    }
  }
  /// <summary>
  /// Physical memory records; shares the INIMemoryWatch intervals with the virtual memory monitor.
  /// </summary>
  public class StockMonitor_Memory_Physical : StockMonitorBase {
    public StockMonitor_Memory_Physical(WTCBase inWTCBase, MNTBase_WithStatus inMNTBase)
      : base(inWTCBase, inMNTBase) {
    }
    public override int WriteMonitorIntervalSeconds { get { return INIMemoryWatch.WriteMonitorIntervalSeconds; } }
    public override int WriteMonitorIntervalSeconds_Short { get { return INIMemoryWatch.WriteMonitorIntervalSeconds_Short; } }
    public override int WriteMonitorShortIntervalOutputNumber { get { return INIMemoryWatch.WriteMonitorShortIntervalOutputNumber; } }
    /// <summary>
    /// Returns the fixed physical memory name, matching what InstanceMonitor.InstanceName reports
    /// for that sub code.
    /// </summary>
    public override string GetInstanceName(MNTBase_WithStatus inMNTBase) {
      return WTCMemory_Physical.c_PhysicalMemory;
    }
    /// <summary>
    /// A missing condition means good; otherwise the matched physical memory condition decides.
    /// </summary>
    public override void SetWatcherStatus(MNTBase_WithStatus inMNTBase) {
      MNTPhysicalMemory tmpMNTPhysicalMemory = (MNTPhysicalMemory)inMNTBase;
      TBLErrorCondition_PhysicalMemory tmpTBLErrorCondition_PhysicalMemory = this.doGetTBLErrorCondition_PhysicalMemory(tmpMNTPhysicalMemory);
      if (tmpTBLErrorCondition_PhysicalMemory == null) {
        tmpMNTPhysicalMemory.WatcherStatusIsGood = true;
      } else {
        tmpMNTPhysicalMemory.WatcherStatusIsGood = ErrorCondition_PhysicalMemory.CheckErrorConditionIsGood(tmpTBLErrorCondition_PhysicalMemory, tmpMNTPhysicalMemory);
      }
    }
    /// <summary>
    /// Node-level physical memory conditions first, then owner-level ones.
    /// </summary>
    private TBLErrorCondition_PhysicalMemory doGetTBLErrorCondition_PhysicalMemory(MNTPhysicalMemory inMNTPhysicalMemory) {
      TBLErrorCondition_PhysicalMemory tmpTBLErrorCondition_PhysicalMemory;
      TBLErrorCondition[] tmpTBLErrorConditions = INIDefineUp.TBLErrorConditions_Node_PhysicalMemory;
      tmpTBLErrorCondition_PhysicalMemory = ErrorCondition_PhysicalMemory.GetErrorCondition(tmpTBLErrorConditions, inMNTPhysicalMemory.OccurredTime, inMNTPhysicalMemory);
      if (tmpTBLErrorCondition_PhysicalMemory != null) { return tmpTBLErrorCondition_PhysicalMemory; }
      tmpTBLErrorConditions = INIDefineUp.TBLErrorConditions_Owner_PhysicalMemory;
      return ErrorCondition_PhysicalMemory.GetErrorCondition(tmpTBLErrorConditions, inMNTPhysicalMemory.OccurredTime, inMNTPhysicalMemory);
    }
  }
  /// <summary>
  /// Virtual memory records, using the same INIMemoryWatch intervals as physical memory.
  /// </summary>
  public class StockMonitor_Memory_Virtual : StockMonitorBase {
    public StockMonitor_Memory_Virtual(WTCBase inWTCBase, MNTBase_WithStatus inMNTBase)
      : base(inWTCBase, inMNTBase) {
    }
    public override int WriteMonitorIntervalSeconds { get { return INIMemoryWatch.WriteMonitorIntervalSeconds; } }
    public override int WriteMonitorIntervalSeconds_Short { get { return INIMemoryWatch.WriteMonitorIntervalSeconds_Short; } }
    public override int WriteMonitorShortIntervalOutputNumber { get { return INIMemoryWatch.WriteMonitorShortIntervalOutputNumber; } }
    /// <summary>
    /// Returns the fixed virtual memory name, the same one InstanceMonitor.InstanceName gives for
    /// that sub code.
    /// </summary>
    public override string GetInstanceName(MNTBase_WithStatus inMNTBase) {
      return WTCMemory_Virtual.c_VirtualMemory;
    }
    /// <summary>
    /// A missing condition means good; otherwise the matched virtual memory condition decides.
    /// </summary>
    public override void SetWatcherStatus(MNTBase_WithStatus inMNTBase) {
      MNTVirtualMemory tmpMNTVirtualMemory = (MNTVirtualMemory)inMNTBase;
      TBLErrorCondition_VirtualMemory tmpTBLErrorCondition_VirtualMemory = this.doGetTBLErrorCondition_VirtualMemory(tmpMNTVirtualMemory);
      if (tmpTBLErrorCondition_VirtualMemory == null) {
        tmpMNTVirtualMemory.WatcherStatusIsGood = true;
      } else {
        tmpMNTVirtualMemory.WatcherStatusIsGood = ErrorCondition_VirtualMemory.CheckErrorConditionIsGood(tmpTBLErrorCondition_VirtualMemory, tmpMNTVirtualMemory);
      }
    }
    /// <summary>
    /// Node-level virtual memory conditions first, then owner-level ones, null when neither
    /// matches.
    /// </summary>
    private TBLErrorCondition_VirtualMemory doGetTBLErrorCondition_VirtualMemory(MNTVirtualMemory inMNTVirtualMemory) {
      TBLErrorCondition_VirtualMemory tmpTBLErrorCondition_VirtualMemory;
      TBLErrorCondition[] tmpTBLErrorConditions = INIDefineUp.TBLErrorConditions_Node_VirtualMemory;
      tmpTBLErrorCondition_VirtualMemory = ErrorCondition_VirtualMemory.GetErrorCondition(tmpTBLErrorConditions, inMNTVirtualMemory.OccurredTime, inMNTVirtualMemory);
      if (tmpTBLErrorCondition_VirtualMemory != null) { return tmpTBLErrorCondition_VirtualMemory; }
      tmpTBLErrorConditions = INIDefineUp.TBLErrorConditions_Owner_VirtualMemory;
      return ErrorCondition_VirtualMemory.GetErrorCondition(tmpTBLErrorConditions, inMNTVirtualMemory.OccurredTime, inMNTVirtualMemory);
    }
  }
}
