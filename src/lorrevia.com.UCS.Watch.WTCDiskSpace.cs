/*
 * Disk free space watch task built on WTCBase_Object. Its static members manage the task entry in
 * INIWatchSRV by task code. Object_GetInstances rereads INIDiskSpaceWatch and lists either every
 * fixed drive from DriveInfo.GetDrives or the configured drive names. The base class keeps one
 * instance per name across cycles. Object_WriteInstance rejects a drive that is not fixed, which
 * the base class logs as an error; otherwise it builds an MNTDiskSpace reading and passes it to
 * the StockMonitor held on the instance.
 */
using System.Collections.Generic;
using System.Linq;
using System.IO;
//
using lorrevia.com.Bridge.Common;
using lorrevia.com.UCS.Monitor;
using lorrevia.com.UCS.Common;
using lorrevia.com.UCS.Resource;

namespace lorrevia.com.UCS.Watch
{
  /// <summary>
  /// 監視WatchTaskのうちDISK空き容量監視クラス
  /// </summary>
  public class WTCDiskSpace : WTCBase_Object
  {
    private const string c_MyTaskCD = "UCSDiskSpaceWatch";
    private const string c_MyTaskName = "Disk Space Watching";

    private List<InstanceObject_DiskSpace> m_InstanceDiskSpaceList;

    /// <summary>
    /// WTCDiskSpaceがサポートするタスク識別コード
    /// </summary>
    public static string MyTaskCD
    {
      get { return c_MyTaskCD; }
    }

    /// <summary>
    /// WTCDiskSpaceのタスク識別名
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
    /// INIWatchSRVのタスクにディスク空き容量監視設定を行います。
    /// </summary>
    /// <param name="inINIWatchSRV">INIWatchSRVクラス</param>
    /// <returns>インストールしたINIWatchTaskクラス</returns>
    public static INIWatchTask Install(INIWatchSRV inINIWatchSRV)
    {
      // The task is built against a separately created INIWatchSRV's task collection and installed
      // into the service passed in.
      INIWatchSRV workINIWatchSRV = new INIWatchSRV();
      INIWatchTask newINIWatchTask = new INIWatchTask(workINIWatchSRV.INIWatchTasks);
      newINIWatchTask.TaskCD = WTCDiskSpace.MyTaskCD;
      newINIWatchTask.TaskName = WTCDiskSpace.MyTaskName;
      newINIWatchTask.ModuleType = INIWatchTask.ModuleTypeCode.DLL;
      newINIWatchTask.WatchDLLType = INIWatchTask.WatchDLLTypeCode.UCSDiskSpaceWatch;
      newINIWatchTask.IntervalSeconds = -1;
      newINIWatchTask.UseReturnCodeCheck = true;
      newINIWatchTask.NormalCodeList.Clear();
      newINIWatchTask.NormalCodeList.Add(INIWatchTask.ReturnCodeZero);
      newINIWatchTask.MaximumRuntimeSeconds = -1;
      inINIWatchSRV.InstallTask(newINIWatchTask);
      return newINIWatchTask;
    }

    /// <summary>
    /// INIWatchSRVのタスクからディスク空き容量監視タスクを除去します。
    /// </summary>
    /// <param name="inINIWatchSRV">INIWatchSRVクラス</param>
    public static void Uninstall(INIWatchSRV inINIWatchSRV)
    {
      inINIWatchSRV.UninstallTask(c_MyTaskCD);
    }

    /// <summary>
    /// DISK空き容量監視が有効の場合はtrue
    /// </summary>
    /// <param name="inINIWatchSRV">INIWatchSRVクラス</param>
    /// <returns>DISK空き容量監視が有効の場合はtrue</returns>
    public static bool EnableDiskSpaceWatch(INIWatchSRV inINIWatchSRV)
    {
      // Enabled means only that an entry with this task code exists.
      if (inINIWatchSRV.FoundINIWatchTask(WTCDiskSpace.MyTaskCD) == null)
      {
        return false;
      }
      return true;
    }

    /// <summary>
    /// WTCDiskSpaceクラスを生成します。
    /// </summary>
    /// <param name="inINIWatchSRV">INIWatchSRVクラス</param>
    /// <param name="inINIWatchTask">INIWatchTaskクラス</param>
    /// <param name="inNTServiceBase">実行NTServiceクラス</param>
    /// <param name="inOwnerCD">オーナー識別コード</param>
    public WTCDiskSpace(INIWatchSRV inINIWatchSRV, INIWatchTask inINIWatchTask, NTServiceBase inNTServiceBase, string inOwnerCD)
      : base(inINIWatchSRV, inINIWatchTask, inNTServiceBase, c_MyTaskCD, inOwnerCD)
    { }

    /// <summary>
    /// WTCの初期化
    /// </summary>
    public override void Initialize()
    {
      this.LogWriterForWTC.WriteLogInformationMessage(1000);

      m_InstanceDiskSpaceList = new List<InstanceObject_DiskSpace>();
    }

    /// <summary>
    /// WTCの終了処理
    /// </summary>
    public override void Finally()
    {
      this.LogWriterForWTC.WriteLogInformationMessage(9000);
    }

    #region WTCBase_Object

    /// <summary>
    /// オブジェクト監視対象のInstanceObjectを取得
    /// </summary>
    protected override InstanceObject[] Object_GetInstances()
    {
      // Settings are reread on every call, so switching between automatic and manual applies from
      // the next cycle.
      INIDiskSpaceWatch.Refresh();

      List<InstanceObject_DiskSpace> instanceList = new List<InstanceObject_DiskSpace>();
      if (INIDiskSpaceWatch.Automatic)
      {
        //	自動設定
        foreach (DriveInfo driveInfo in DriveInfo.GetDrives())
        {
          // On a stop the result is an empty array. The base class's sweep checks the stop flag
          // before removing anything, so the kept list stays as it was.
          if (StateOfStopDemand)
          {
            return new InstanceObject[0];
          }

          // Only fixed drives are listed in automatic mode; removable, network, optical and other
          // drive types are left out.
          if (driveInfo.DriveType == DriveType.Fixed)
          {
            // The instance name is the drive name after MNTDiskSpace.EditDriveName, and the
            // DriveInfo is stored on the instance for later readings.
            instanceList.Add(new InstanceObject_DiskSpace(MNTDiskSpace.EditDriveName(driveInfo.Name), driveInfo));
          }
        }
      }
      else
      {
        // 手動設定
        foreach (string driveName in INIDiskSpaceWatch.DriveNames)
        {
          if (StateOfStopDemand)
          {
            return new InstanceObject[0];
          }

          // In manual mode the configured name is used as given, and no DriveInfo is attached.
          instanceList.Add(new InstanceObject_DiskSpace(driveName, null));
        }
      }
      return instanceList.ToArray();
    }

    /// <summary>
    /// 監視インスタンスを書き込み
    /// </summary>
	/// <param name="inInstanceObject">対象インスタンスオブジェクト</param>
	/// <param name="outErrorMessage">エラーメッセージ</param>
	/// <returns>true:正常 false:エラー</returns>
    protected override bool Object_WriteInstance(InstanceObject inInstanceObject, out string outErrorMessage)
    {
		outErrorMessage = string.Empty;

		// The cast holds because the base class gets its instances only from Object_GetInstances,
		// which builds only InstanceObject_DiskSpace.
		InstanceObject_DiskSpace instance = (InstanceObject_DiskSpace)inInstanceObject;

		// A drive that is not fixed yields false with this text. The base class logs it once as
		// message 2210 and logs 2010 once the drive passes again.
		if(instance.DriveInfo.DriveType != DriveType.Fixed){
			outErrorMessage = "Not Fixed Disk : " + instance.InstanceName;
			return false;
		}

		MNTDiskSpace monitor = new MNTDiskSpace(WatcherTypeCode.WatchTaskCommon, instance.DriveInfo);
		// The base class keeps the first instance seen for each name, so its DriveInfo and
		// StockMonitor are reused on every later cycle.
		if (instance.StockMonitor == null)
		{
			// インスタンスコンストラクタで初回モニタリング
			instance.StockMonitor = new StockMonitor_DiskSpace(this, monitor);
		}
		else
		{
			// 2回目以降のモニタリング
			instance.StockMonitor.StockAndWrite(monitor);
		}

		// Returning true lets the base class write recovery message 2010 if this instance had a
		// logged error before.
		return true;
	}
    #endregion WTCBase_Object

  }
}
