/*
 * Watches performance counters listed in the INIPerformanceMonitorWatch settings and reports each
 * sampled value as a custom monitor record. Initialize starts a background thread that fills
 * InstanceMonitorList with one InstanceMonitor per enabled counter entry. WriteInstanceMonitorList
 * does nothing in a cycle until that thread has ended. It then hands every monitor to a
 * ThreadPool, whose worker passes each one to the base class's WriteInstanceMonitor.
 * Monitor_WriteInstance turns the monitor's single counter value into an MNTCustom0 or MNTCustom1
 * record and hands it to that monitor's StockMonitor. The static Install, Uninstall and
 * EnablePerformanceMonitorWatch members register, remove and look up the task by its fixed task
 * code.
 */
using lorrevia.com.Bridge.Common;
using lorrevia.com.UCS.Common;
using lorrevia.com.UCS.Customize;
using lorrevia.com.UCS.Monitor;
using System;
using System.Linq;
using System.Threading;

namespace lorrevia.com.UCS.Watch
{
	/// <summary>
	/// 性能モニタの監視クラスです
	/// </summary>
	public class WTCPerformanceMonitor : WTCBase_Monitor
	{
		/// <summary>
		/// 性能モニタ情報
		/// </summary>
		private INIPerformanceMonitorWatch m_INIPerformanceMonitorWatch;

		/// <summary>
		/// カウンタ定義ファイルロードスレッド
		/// </summary>
		private Thread m_LoadThread;

		#region MyTask...

		/// <summary>
		/// タスクコード
		/// </summary>
		private const string c_MyTaskCD = "UCSPerformanceMonitorWatch";

		/// <summary>
		/// タスク名称
		/// </summary>
		private const string c_MyTaskName = "Performance Monitor Watching";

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

		#region Override Members...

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
		#endregion

		#region Static Public Members...

		/// <summary>
		/// 監視タスクを登録します。
		/// </summary>
		/// <param name="inINIWatchSRV">INIファイルを扱うオブジェクト</param>
		/// <returns>作成した INIWatchTask オブジェクト</returns>
		public static INIWatchTask Install(INIWatchSRV inINIWatchSRV)
		{
			// The new task object is built from the task collection of a separately constructed
			// INIWatchSRV, while only the final InstallTask call uses inINIWatchSRV.
			INIWatchSRV _SRV = new INIWatchSRV();
			INIWatchTask _INIWatchTask = new INIWatchTask(_SRV.INIWatchTasks);

			_INIWatchTask.TaskCD = c_MyTaskCD;
			_INIWatchTask.TaskName = c_MyTaskName;
			_INIWatchTask.ModuleType = INIWatchTask.ModuleTypeCode.DLL;
			_INIWatchTask.WatchDLLType = INIWatchTask.WatchDLLTypeCode.UCSPerformanceMonitorWatch;
			_INIWatchTask.IntervalSeconds = -1;
			_INIWatchTask.UseReturnCodeCheck = true;
			// Clearing first leaves zero as the only return code that counts as normal for this
			// task.
			_INIWatchTask.NormalCodeList.Clear();
			_INIWatchTask.NormalCodeList.Add(INIWatchTask.ReturnCodeZero);
			_INIWatchTask.MaximumRuntimeSeconds = 30;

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
		/// 性能モニタの監視タスクを実行するか判定します。
		/// </summary>
		/// <param name="inINIWatchSRV">INIファイルを扱うオブジェクト</param>
		/// <returns>False：インストールされていない、True：インストールされている</returns>
		public static bool EnablePerformanceMonitorWatch(INIWatchSRV inINIWatchSRV)
		{
			// The task counts as enabled exactly when a registered task with this task code is
			// found; no other setting is consulted.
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
		public WTCPerformanceMonitor(INIWatchSRV inINIWatchSRV, INIWatchTask inINIWatchTask, NTServiceBase inNTServiceBase, string inOwnerCD)
			: base(inINIWatchSRV, inINIWatchTask, inNTServiceBase, c_MyTaskCD, inOwnerCD)
		{
			// The counter definitions are fetched once, at construction; Initialize, the load
			// thread and the writers all read this same object.
			this.m_INIPerformanceMonitorWatch = INIPerformanceMonitorWatch.GetInstance();
		}

		#endregion

		#region Override For Monitor...

		/// <summary>
		/// 初期化のタスク処理です。
		/// </summary>
		public override void Initialize()
		{
			this.LogWriterForWTC.WriteLogInformationMessage(1000);

			// With no counter definitions no load thread is started and m_LoadThread stays null,
			// so WriteInstanceMonitorList later finds an empty list and returns.
			if (this.m_INIPerformanceMonitorWatch.WatchCounterInfos.Length == 0)
			{
				return;
			}

			// Loading runs on its own thread so Initialize returns at once;
			// WriteInstanceMonitorList will not write anything while this thread is alive.
			this.m_LoadThread = new Thread(this.doLoadMonitor);
			this.m_LoadThread.Start();
		}

		/// <summary>
		/// 監視化対象を取得します。
		/// </summary>
		private void doLoadMonitor()
		{
			foreach (WatchCounterInfo _WatchCounterInfo in this.m_INIPerformanceMonitorWatch.WatchCounterInfos)
			{
				// A stop request ends loading early, leaving InstanceMonitorList with only the
				// entries added before it.
				if (this.StateOfStopDemand == true)
				{
					break;
				}
				if (_WatchCounterInfo.IsEnable == false)
				{
					continue;
				}

				// Each monitor is given a one-element counter-name array, which is why both record
				// builders read only CounterMonitors[0].
				InstanceMonitor _InstanceMonitor = new InstanceMonitor(c_MyTaskCD, _WatchCounterInfo.CategoryName, _WatchCounterInfo.InstanceName, new string[] { _WatchCounterInfo.CounterName });
				// The configuration entry is stored as Option so Monitor_WriteInstance can recover
				// it by a cast; doGetGraphType may later change its StatsType.
				_InstanceMonitor.Option = _WatchCounterInfo;
				this.InstanceMonitorList.Add(_InstanceMonitor);
				this.LogWriterForWTC.WriteLogInformationMessage(4100, _WatchCounterInfo.CategoryName, _WatchCounterInfo.InstanceName, _WatchCounterInfo.CounterName);
			}
		}

		/// <summary>
		/// 終了化のタスク処理です。
		/// </summary>
		public override void Finally()
		{
			this.LogWriterForWTC.WriteLogInformationMessage(9000);
		}
		#endregion

		#region Override For InstanceMonitor...

		/// <summary>
		/// 性能カウンタインスタンスを再取得します。
		/// </summary>
		protected override void RefreshInstanceMonitor()
		{
		}

		/// <summary>
		/// 監視対象のInstanceMonitorを取得します。
		/// </summary>
		protected override InstanceMonitor[] Monitor_GetInstances()
		{
			// Returns an array copy of the list at this moment, not the list itself.
			return this.InstanceMonitorList.ToArray();
		}

		/// <summary>
		/// インスタンスのパフォーマンスカウンタ監視結果を出力します。
		/// </summary>
		protected override void WriteInstanceMonitorList()
		{
			// If the load thread is still running, this whole cycle is skipped. Once it has ended
			// it is joined and the field is cleared, so later cycles go straight to the list
			// checks.
			if (this.m_LoadThread != null)
			{
				if (this.m_LoadThread.IsAlive == true)
				{
					return;
				}

				// IsAlive was false here, so this Join does not wait for new work.
				this.m_LoadThread.Join();
				this.m_LoadThread = null;
			}

			// No enabled counters were loaded, or loading was stopped before the first one, so
			// there is nothing to sample.
			if (this.InstanceMonitorList.Count == 0)
			{
				return;
			}

			if (this.StateOfStopDemand == true)
			{
				return;
			}

			// The pool gets an array snapshot of the monitors; its per-thread instance count and
			// its thread count both come from the settings object.
			using (ThreadPool _ThreadPool = new ThreadPool(this
														, this.InstanceMonitorList.ToArray()
														, this.doActionWorker
														, this.doExceptionWorker
														, this.m_INIPerformanceMonitorWatch.MaximumInstanceCountPerThread
														, this.m_INIPerformanceMonitorWatch.MaximumThreadCount))
			{
				_ThreadPool.Start();
			}
		}

		/// <summary>
		/// ThreadPool取得外部メソッド
		/// </summary>
		/// <param name="inState">状態</param>
		/// <param name="inThreadWorker">スレッド制御情報</param>
		private void doActionWorker(Object inState, ThreadWorker inThreadWorker)
		{
			// Each pool item is one element of the InstanceMonitorList array passed to the pool,
			// so the cast always targets InstanceMonitor.
			InstanceMonitor _InstanceMonitor = (InstanceMonitor)inState;
			WriteInstanceMonitor(_InstanceMonitor);
		}

		/// <summary>
		/// 例外出力外部メソッド
		/// </summary>
		/// <param name="inException">例外</param>
		/// <param name="inState">情報</param>
		/// <param name="inThreadWorker">スレッド制御情報</param>
		private void doExceptionWorker(Exception inException, Object inState, ThreadWorker inThreadWorker)
		{
			// Only the exception message is logged, as warning 9997; the failing state and the
			// worker argument are ignored.
			this.LogWriterForWTC.WriteLogWarningMessage(9997, UserException.GetExceptionMessage(inException));
		}

		/// <summary>
		/// パフォーマンスカウンタインスタンス監視結果を出力します。
		/// </summary>
		/// <param name="inInstanceMonitor">性能カウンタインスタンス</param>
		protected override void Monitor_WriteInstance(InstanceMonitor inInstanceMonitor)
		{
			WatchCounterInfo _WatchCounterInfo = (WatchCounterInfo)inInstanceMonitor.Option;
			MNTCustomBase _MNTCustom;

			// StatsType None yields MNTCustom0, which carries no graph type. Every other
			// StatsType, including ToRate and DirectOutput, yields MNTCustom1.
			if (_WatchCounterInfo.StatsType == WatchCounterInfo.StatsTypeCode.None)
			{
				_MNTCustom = this.doGetMNTCustom0(inInstanceMonitor, _WatchCounterInfo);
			}
			else
			{
				_MNTCustom = this.doGetMNTCustom1(inInstanceMonitor, _WatchCounterInfo);
			}

			// On the first sample the record is given to a new StockMonitor_PerformanceMonitor's
			// constructor; from the second sample on it goes through StockAndWrite on the existing
			// one.
			if (inInstanceMonitor.StockMonitor == null)
			{
				inInstanceMonitor.StockMonitor = new StockMonitor_PerformanceMonitor(this, _MNTCustom);
			}
			else
			{
				inInstanceMonitor.StockMonitor.StockAndWrite(_MNTCustom);
			}
		}

		/// <summary>
		/// 性能カウンタインスタンス監視結果のオブジェクトを取得する(MNTCustom0)
		/// </summary>
		/// <param name="inInstanceMonitor">インスタンス監視情報</param>
		/// <param name="inWatchCounterInfo">性能カウンタ情報</param>
		/// <returns>MNTCustom0クラスのインスタンス</returns>
		private MNTCustomBase doGetMNTCustom0(InstanceMonitor inInstanceMonitor, WatchCounterInfo inWatchCounterInfo)
		{
			// The single counter value is passed in all three value slots of the record.
			float Value = inInstanceMonitor.CounterMonitors[0].Value;

			return new MNTCustom0(WatcherTypeCode.Local
								, inInstanceMonitor.MonitorTime
								, inInstanceMonitor.LastMonitorTime
								, inWatchCounterInfo.CustomOrderNamePattern
								, inWatchCounterInfo.CustomKeyStringPattern
								, inWatchCounterInfo.CustomValueStringPattern
								, "#R_PerformanceMonitor"
								, inWatchCounterInfo.CategoryName
								, inWatchCounterInfo.CounterName
								, inWatchCounterInfo.InstanceName
								, string.Empty
								, this.doGetCustomStatus(inWatchCounterInfo)
								, inWatchCounterInfo.CustomWatchCD
								, Value
								, Value
								, Value);
		}

		/// <summary>
		/// 性能カウンタインスタンス監視結果のオブジェクトを取得する(MNTCustom1)
		/// </summary>
		/// <param name="inInstanceMonitor">インスタンス監視情報</param>
		/// <param name="inWatchCounterInfo">性能カウンタ情報</param>
		/// <returns>MNTCustom1クラスのインスタンス</returns>
		private MNTCustomBase doGetMNTCustom1(InstanceMonitor inInstanceMonitor, WatchCounterInfo inWatchCounterInfo)
		{
			// As in doGetMNTCustom0, the value fills all three value slots; the extra last
			// argument is the graph type chosen from the same value.
			float Value = inInstanceMonitor.CounterMonitors[0].Value;

			return new MNTCustom1(WatcherTypeCode.Local
								, inInstanceMonitor.MonitorTime
								, inInstanceMonitor.LastMonitorTime
								, inWatchCounterInfo.CustomOrderNamePattern
								, inWatchCounterInfo.CustomKeyStringPattern
								, inWatchCounterInfo.CustomValueStringPattern
								, "#R_PerformanceMonitor"
								, inWatchCounterInfo.CategoryName
								, inWatchCounterInfo.CounterName
								, inWatchCounterInfo.InstanceName
								, string.Empty
								, this.doGetCustomStatus(inWatchCounterInfo)
								, inWatchCounterInfo.CustomWatchCD
								, Value
								, Value
								, Value
								, this.doGetGraphType(inWatchCounterInfo, Value));
		}

		/// <summary>
		/// 性能カウンタインスタンス監視結果のCustomStatusを取得します。
		/// </summary>
		/// <param name="inWatchCounterInfo">性能カウンタ情報</param>
		/// <returns>CustomStatus固定値</returns>
		private MNTCustomBase.CustomStatusCode doGetCustomStatus(WatchCounterInfo inWatchCounterInfo)
		{
			// A null or empty CustomWatchCD marks the record FromPerformanceMonitor; any other
			// value marks it FromUCSWatchMonitor.
			if (string.IsNullOrEmpty(inWatchCounterInfo.CustomWatchCD) == true)
			{
				return MNTCustomBase.CustomStatusCode.FromPerformanceMonitor;
			}
			else
			{
				return MNTCustomBase.CustomStatusCode.FromUCSWatchMonitor;
			}
		}

		/// <summary>
		/// 性能カウンタインスタンス監視結果のGraphTypeを取得します。
		/// </summary>
		/// <param name="inWatchCounterInfo">性能カウンタ情報</param>
		/// <param name="inValue">性能カウンタ値</param>
		/// <returns>MNTCustom1.GraphTypeCode固定値</returns>
		private MNTCustom1.GraphTypeCode doGetGraphType(WatchCounterInfo inWatchCounterInfo, float inValue)
		{
			// Only ToRate is range-checked; any other StatsType reaching here is drawn as
			// DirectOutput.
			if (inWatchCounterInfo.StatsType == WatchCounterInfo.StatsTypeCode.ToRate)
			{
				if (this.doCheckRateValue(inValue) == true)
				{
					return MNTCustom1.GraphTypeCode.ToRate;
				}
				else
				{
					// The downgrade is written back to the shared WatchCounterInfo. Warning 4000
					// is therefore logged once, and later samples of this counter skip the range
					// check. They still get MNTCustom1, because DirectOutput is not None. Example:
					// a value of 120 fails doCheckRateValue, the StatsType becomes DirectOutput,
					// and 50 on the next sample is also drawn as DirectOutput.
					inWatchCounterInfo.StatsType = WatchCounterInfo.StatsTypeCode.DirectOutput;
					this.LogWriterForWTC.WriteLogWarningMessage(4000, inWatchCounterInfo.CategoryName, inWatchCounterInfo.CounterName, inWatchCounterInfo.CounterName, inWatchCounterInfo.InstanceName);
					return MNTCustom1.GraphTypeCode.DirectOutput;
				}
			}

			return MNTCustom1.GraphTypeCode.DirectOutput;
		}

		/// <summary>
		/// パーセント表示値が正常値かを判定します。
		/// </summary>
		/// <param name="inValue">性能カウンタ値</param>
		/// <returns>False：正常値ではない、True：正常値</returns>
		private bool doCheckRateValue(float inValue)
		{
			// The accepted range is 0 to 100 inclusive: 0 and 100 pass, while -0.5 and 100.1 fail.
			if (inValue < 0)
			{
				return false;
			}
			if (inValue > 100)
			{
				return false;
			}

			return true;
		}
		#endregion
	}
}
