/*
 * Counts running processes for each enabled entry in INIProcessWatch and saves an MNTProcess
 * record when the count changes or enough time has passed. Object_GetInstances rereads the
 * settings and builds one InstanceObject_Process per distinct DisplayProcessName.
 * Object_WriteInstance counts the matching processes, optionally filtering them with a
 * command-line regular expression, and asks doCheck whether to save. Each instance's
 * LastMNTProcess holds the last saved record, and doCheck compares the new one against it.
 */
using lorrevia.com.Bridge.Common;
using lorrevia.com.UCS.Common;
using lorrevia.com.UCS.Customize;
using lorrevia.com.UCS.Monitor;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace lorrevia.com.UCS.Watch
{
	/// <summary>
	/// プロセスの監視を行うクラスです。
	/// </summary>
	public class WTCProcess : WTCBase_Object
	{
		#region MyTask...

		/// <summary>
		/// 自タスクのタスクコード
		/// </summary>
		private const string c_MyTaskCD = "UCSProcessWatch";

		/// <summary>
		/// 自タスクの名称
		/// </summary>
		private const string c_MyTaskName = "Process Watching";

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
			_INIWatchTask.WatchDLLType = INIWatchTask.WatchDLLTypeCode.UCSProcessWatch;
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
		/// プロセス監視の監視タスクを実行するか判定します。
		/// </summary>
		/// <param name="inINIWatchSRV">INIファイルを扱うオブジェクト</param>
		/// <returns>False：インストールされていない、True：インストールされている</returns>
		public static bool EnableProcessWatch(INIWatchSRV inINIWatchSRV)
		{
			if (inINIWatchSRV.FoundINIWatchTask(c_MyTaskCD) == null)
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
		public WTCProcess(INIWatchSRV inINIWatchSRV, INIWatchTask inINIWatchTask, NTServiceBase inNTServiceBase, string inOwnerCD)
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
		/// 名称の定義ファイルからプロセス監視のインスタンスを取得します。
		/// </summary>
		/// <returns>性能カウンタインスタンスを配列で返却する</returns>
		protected override InstanceObject[] Object_GetInstances()
		{
			// The settings are reloaded on every call, so edits to the process list take effect on
			// the next instance fetch.
			INIProcessWatch.Refresh();
			List<InstanceObject_Process> _List = new List<InstanceObject_Process>();

			foreach (INIProcessName _Item in INIProcessWatch.INIProcessNames)
			{
				// A stop request ends the scan early and returns only the instances collected so
				// far.
				if (this.StateOfStopDemand == true)
				{
					break;
				}
				if (_Item.Enable == false)
				{
					continue;
				}

				// If entries share a DisplayProcessName, the first enabled one wins and later ones
				// are dropped.
				if (this.doFind(_List, _Item) == false)
				{
					_List.Add(new InstanceObject_Process(_Item));
				}
			}

			return _List.ToArray();
		}

		/// <summary>
		/// インスタンス名からインスタンスが既に配列に存在するか検索します。
		/// </summary>
		private bool doFind(List<InstanceObject_Process> inInstanceObject_ProcessList, INIProcessName inINIProcessName)
		{
			foreach (var _Item in inInstanceObject_ProcessList)
			{
				// This is an ordinal, case-sensitive string comparison, so names differing only in
				// case count as distinct.
				if (_Item.INIProcessName.DisplayProcessName == inINIProcessName.DisplayProcessName)
				{
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// プロセス監視の監視結果を出力します。
		/// </summary>
		/// <param name="inInstanceObject">プロセス監視のインスタンス</param>
		/// <param name="outErrorMessage">失敗時のエラー情報</param>
		/// <returns>成功：True、失敗：False</returns>
		protected override bool Object_WriteInstance(InstanceObject inInstanceObject, out string outErrorMessage)
		{
			outErrorMessage = string.Empty;

			InstanceObject_Process _Process = (InstanceObject_Process)inInstanceObject;

			#region stop...
			// Because ProcessName is lower-cased before the test, "System" or "SYSTEM" is also
			// rejected; no count is taken and nothing is saved.
			if(_Process.INIProcessName.ProcessName.ToLower() == "system")
			{
				outErrorMessage = "Process is OS Kernel : " + _Process.InstanceName;
				return false;
			}
			#endregion

			MNTProcess _MNTProcess = this.GetMNTProcess(_Process.INIProcessName);

			// Only saved records become LastMNTProcess, so the time test in doCheck measures from
			// the last save, not from the last sample.
			if(this.doCheck(_Process, _MNTProcess) == true)
			{
				_MNTProcess.SaveUCSMonitorFile();
				_Process.LastMNTProcess = _MNTProcess;
			}

			return true;
		}

		/// <summary>
		/// MNTProcessオブジェクトを取得
		/// </summary>
		/// <param name="inINIProcessName">プロセスの定義オブジェクト</param>
		/// <returns>MNTProcessオブジェクト</returns>
		private MNTProcess GetMNTProcess(INIProcessName inINIProcessName)
		{
			int _ProcessCount = this.doGetProcessCount(inINIProcessName);

			return new MNTProcess(WatcherTypeCode.Local, inINIProcessName.ProcessName, _ProcessCount, inINIProcessName.DisplayProcessName);
		}

		/// <summary>
		/// 起動しているプロセスの個数を取得します。
		/// </summary>
		/// <param name="inINIProcessName">監視対象のプロセスの定義オブジェクト</param>
		/// <returns>取得したプロセスの個数</returns>
		private int doGetProcessCount(INIProcessName inINIProcessName)
		{
			ProcessInfo[] _Processes = null;
			try
			{
				// Every ProcessInfo returned here is disposed in the finally block, whichever path
				// returns.
				_Processes = ProcessInfo.GetProcessInfos(inINIProcessName.ProcessName);

				// コマンドライン制御
				if (inINIProcessName.UseCommandLineRegularExpression == false)
				{
					// Without a regular expression, every process returned for the name is
					// counted.
					return _Processes.Length;
				}
				else
				{
					int _Sum = 0;

					foreach (ProcessInfo _Process in _Processes)
					{
						// Processes with a null or empty command line are never counted while the
						// regular expression is in use. Example: of three processes, one with an
						// empty command line and one matching gives 1.
						if (string.IsNullOrEmpty(_Process.CommandLine) == false)
						{
							if (CheckMethod.RegularExpression(_Process.CommandLine, inINIProcessName.CommandLineRegularExpression, inINIProcessName.CommandLineIgnoreCase) == true)
							{
								_Sum++;
							}
						}
					}

					return _Sum;
				}
			}
			catch
			{
				throw;
			}
			finally
			{
				if (_Processes != null)
				{
					foreach (ProcessInfo _Process in _Processes)
					{
						_Process.Dispose();
					}
				}
			}
		}

		/// <summary>
		/// 監視結果の判定処理を行います。
		/// </summary>
		/// <returns>監視結果ファイルを出力する必要がある場合は、Trueを返却する</returns>
		private bool doCheck(InstanceObject_Process inInstanceObject_Process, MNTProcess inCurrentMNTProcess)
		{
			#region 1st

			// The first sample of an instance is always saved.
			if (inInstanceObject_Process.LastMNTProcess == null)
			{
				return true;
			}

			#endregion

			#region Process count.

			// Any change in count is saved at once. Example: a count that drops from 2 to 1 is
			// saved even if the interval has not elapsed.
			if (inInstanceObject_Process.LastMNTProcess.ProcessCount != inCurrentMNTProcess.ProcessCount)
			{
				return true;
			}

			#endregion

			#region Time.

			// 経過時間(秒)
			double _Interval = (inCurrentMNTProcess.OccurredTime.DateTime - inInstanceObject_Process.LastMNTProcess.OccurredTime.DateTime).TotalSeconds;

			// With an interval setting of 600 and an unchanged count, a sample 599 seconds after
			// the last save is not written, but one at 600 seconds is.
			if (_Interval >= INIProcessWatch.ProcessMonitorIntervalSeconds)
			{
				return true;
			}

			#endregion

			return false;
		}

		#endregion

	}
}
