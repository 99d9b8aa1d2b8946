/*
 * Reports the state of the Windows services named in INIServiceWatch. Object_GetInstances rereads
 * the name list and refreshes s_ServiceControllers, a static snapshot of all services shared by
 * every WTCService object. Object_WriteInstance looks up each instance's service in the snapshot
 * from the latest Object_GetInstances call. It saves an MNTService when the status changes or the
 * configured interval has elapsed since the last save.
 */
using lorrevia.com.Bridge.Common;
using lorrevia.com.UCS.Common;
using lorrevia.com.UCS.Customize;
using lorrevia.com.UCS.Monitor;

using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceProcess;
using System.Threading;

namespace lorrevia.com.UCS.Watch
{
	/// <summary>
	/// Windows Service の監視を行うクラスです。
	/// </summary>
	public class WTCService : WTCBase_Object
	{
		/// <summary>
		/// サーバー上の全サービスオブジェクトを格納
		/// </summary>
		private static ServiceController[] s_ServiceControllers = null;

		#region MyTask...

		/// <summary>
		/// 自タスクのタスクコード
		/// </summary>
		private const string c_MyTaskCD = "UCSServiceWatch";

		/// <summary>
		/// 自タスクの名称
		/// </summary>
		private const string c_MyTaskName = "Windows Service Watching";

		/// <summary>
		/// 自タスクのタスクコードを取得します。
		/// </summary>
		public static string MyTaskCD
		{
			get
			{
				return c_MyTaskCD;
			}
		}

		/// <summary>
		/// 自タスクの名称を取得します。
		/// </summary>
		public static string MyTaskName
		{
			get
			{
				return c_MyTaskName;
			}
		}

		#endregion

		/// <summary>
		/// 監視タスクのタスクコードを取得します。(MyTaskCD)
		/// </summary>
		public override string TaskCD
		{
			get
			{
				return MyTaskCD;
			}
		}

		/// <summary>
		/// 監視タスクの名称を取得します。(MyTaskName)
		/// </summary>
		public override string TaskName
		{
			get
			{
				return MyTaskName;
			}
		}

		#region Static Members.

		/// <summary>
		/// 監視タスクを登録します。
		/// </summary>
		/// <param name="inINIWatchSRV">INIファイルを扱うオブジェクト</param>
		/// <returns>作成した INIWatchTask オブジェクト</returns>
		public static INIWatchTask Install(INIWatchSRV inINIWatchSRV)
		{
			// The new task object is built from a separately constructed INIWatchSRV's task
			// collection, while only InstallTask uses inINIWatchSRV.
			INIWatchSRV _SRV = new INIWatchSRV();
			INIWatchTask _INIWatchTask = new INIWatchTask(_SRV.INIWatchTasks);

			_INIWatchTask.TaskCD = c_MyTaskCD;
			_INIWatchTask.TaskName = c_MyTaskName;
			_INIWatchTask.ModuleType = INIWatchTask.ModuleTypeCode.DLL;
			_INIWatchTask.WatchDLLType = INIWatchTask.WatchDLLTypeCode.UCSServiceWatch;
			_INIWatchTask.IntervalSeconds = 60;
			_INIWatchTask.UseReturnCodeCheck = true;
			_INIWatchTask.NormalCodeList.Clear();
			_INIWatchTask.NormalCodeList.Add(INIWatchTask.ReturnCodeZero);
			_INIWatchTask.MaximumRuntimeSeconds = -1;

			inINIWatchSRV.InstallTask(_INIWatchTask);

			return _INIWatchTask;
		}

		/// <summary>
		/// 監視タスクを削除します。
		/// </summary>
		/// <param name="inINIWatchSRV">INIファイルを扱うオブジェクト</param>
		public static void Uninstall(INIWatchSRV inINIWatchSRV)
		{
			inINIWatchSRV.UninstallTask(c_MyTaskCD);
		}

		/// <summary>
		/// Windows Service 監視の監視タスクを実行するか判定します。
		/// </summary>
		/// <param name="inINIWatchSRV">INIファイルを扱うオブジェクト</param>
		/// <returns>False：インストールされていない、True：インストールされている</returns>
		public static bool EnableServiceWatch(INIWatchSRV inINIWatchSRV)
		{
			if(inINIWatchSRV.FoundINIWatchTask(c_MyTaskCD) == null)
			{
				return false;
			}

			return true;
		}
		#endregion

		#region Constructors / Deinitializer...

		/// <summary>
		/// コンストラクタです。
		/// </summary>
		/// <param name="inINIWatchSRV">INIファイルを扱うオブジェクト</param>
		/// <param name="inINIWatchTask">監視タスク情報のオブジェクト</param>
		/// <param name="inNTServiceBase">サービスの親オブジェクト</param>
		/// <param name="inOwnerCD">Vital端末区分</param>
		public WTCService(INIWatchSRV inINIWatchSRV, INIWatchTask inINIWatchTask, NTServiceBase inNTServiceBase, string inOwnerCD)
			: base(inINIWatchSRV, inINIWatchTask, inNTServiceBase, c_MyTaskCD, inOwnerCD)
		{
		}

		#endregion

		#region Override For Monitor...

		/// <summary>
		/// 初期化のタスク処理です。
		/// </summary>
		public override void Initialize()
		{
			this.LogWriterForWTC.WriteLogInformationMessage(1000);
		}

		/// <summary>
		/// 終了化のタスク処理です。
		/// </summary>
		public override void Finally()
		{
			this.LogWriterForWTC.WriteLogInformationMessage(9000);
		}
		#endregion

		#region Override For InstanceObject...

		/// <summary>
		/// 全サービスの情報を取得
		/// </summary>
		private static void RefreshServiceControllers()
		{
			// The static array is replaced, not merged, so services removed since the last refresh
			// are no longer found.
			s_ServiceControllers = NTService.GetServiceControllers();
		}

		/// <summary>
		/// 名称の定義ファイルから、Windows Service 監視のインスタンスを取得します。
		/// </summary>
		/// <returns>性能カウンタインスタンスを配列で返却する</returns>
		protected override InstanceObject[] Object_GetInstances()
		{
			// The settings are reloaded before the snapshot is taken, so both reflect the same
			// cycle.
			INIServiceWatch.Refresh();
			RefreshServiceControllers();

			List<InstanceObject_Service> _List = new List<InstanceObject_Service>();
			// There is no enable flag and no de-duplication here: every listed name gets an
			// instance, duplicates included.
			foreach(string _ServiceName in INIServiceWatch.ServiceNames)
			{
				if(this.StateOfStopDemand == true)
				{
					// A stop request discards any instances already built and returns an empty
					// array.
					return new InstanceObject[0];
				}
				_List.Add(new InstanceObject_Service(_ServiceName));
			}
			return _List.ToArray();
		}

		/// <summary>
		/// Windows Service 監視の監視結果を出力します。
		/// </summary>
		/// <param name="inInstanceObject">Windows Service 監視のインスタンスオブジェクト</param>
		/// <param name="outErrorMessage">失敗時のエラー情報</param>
		/// <returns>成功：True、失敗：False</returns>
		protected override bool Object_WriteInstance(InstanceObject inInstanceObject, out string outErrorMessage)
		{
			outErrorMessage = string.Empty;

			InstanceObject_Service _Service = (InstanceObject_Service)inInstanceObject;

			ServiceController _ServiceController = NTService.GetServiceController(s_ServiceControllers, _Service.InstanceName);
			// A name missing from the snapshot produces an error message and a false result;
			// nothing is saved.
			if (_ServiceController == null)
			{
				outErrorMessage = "Not Found Service : " + _Service.InstanceName;
				return false;
			}

			// The controller is disposed after the record has been built and the save decision
			// made.
			using (_ServiceController)
			{
				MNTService _MNTService = new MNTService(WatcherTypeCode.Local, _ServiceController);

				if (this.doCheck(_Service, _MNTService) == true)
				{
					_MNTService.SaveUCSMonitorFile();
					_Service.LastMNTService = _MNTService;
				}
			}

			return true;
		}

		/// <summary>
		/// 監視結果の判定処理を行います。
		/// </summary>
		/// <returns>監視結果ファイルを出力する必要がある場合は、Trueを返却する</returns>
		private bool doCheck(InstanceObject_Service inInstanceObject_Service, MNTService inCurrentMNTService)
		{			
			#region 1st

			if(inInstanceObject_Service.LastMNTService == null)
			{
				// The first sample of a service is always saved.
				return true;
			}

			#endregion

			#region status.

			// Any status change is saved at once, regardless of the time since the last save.
			if(inInstanceObject_Service.LastMNTService.ServiceStatus != inCurrentMNTService.ServiceStatus)
			{
				return true;
			}
			
			#endregion

			#region Time.

			// 経過時間(秒)
			double _Interval = (inCurrentMNTService.OccurredTime.DateTime - inInstanceObject_Service.LastMNTService.OccurredTime.DateTime).TotalSeconds;

			// Since LastMNTService is set only on save, the interval runs from the last saved
			// record. Example: with a 300-second interval and an unchanged status, a sample 300
			// seconds later is saved.
			if (_Interval >= INIServiceWatch.ServiceMonitorIntervalSeconds)
			{
				return true;
			}

			#endregion

			return false;
		}

		#endregion
	}
}
