/*
 * Pings every endpoint address of an EndpointOwner each cycle and saves one MNTPing result per
 * address. Watch first calls ExecCheck, which gates on the INI Enable flag, the slave state and
 * the presence of an owner. If any gate fails, the cycle ends with return code zero. Otherwise the
 * addresses go to a ThreadPool whose ActionWorker calls PING for each one. PING resolves the name,
 * sends rounds of pings with retries, and saves counts plus minimum, maximum and average
 * round-trip times. The m_Before* fields keep the last logged state of each gate between cycles,
 * so log messages 1001/1002 and 21xx–23xx appear only on transitions.
 */
using lorrevia.com.Bridge.Common;
using lorrevia.com.UCS.Common;
using lorrevia.com.UCS.Customize;
using lorrevia.com.UCS.Monitor;

using System;
using System.Linq;
using System.Text;
using System.Threading;

namespace lorrevia.com.UCS.Watch
{
	/// <summary>
	/// PING監視を行うクラスです
	/// </summary>
	public class WTCPing : WTCEndPointBase
	{
		/// <summary>
		/// ネットワーク監視（PING）情報ファイルを扱うオブジェクト
		/// </summary>
		private INIPingWatch m_INIPingWatch;

		/// <summary>
		/// 初回PING監視判定
		/// </summary>
		private bool m_1stWatch;

		/// <summary>
		/// PING監視の前回情報
		/// </summary>
		private bool m_BeforePingWatch;

		/// <summary>
		/// PING監視定義ファイルの前回情報
		/// </summary>
		private bool m_BeforeINIFileEnable;

		/// <summary>
		/// スレーブ待機の前回情報
		/// </summary>
		private bool m_BeforeIsSlave;

		/// <summary>
		/// IPアドレス定義情報の前回情報
		/// </summary>
		private bool m_BeforeOwnerAvailable;

		#region MyTask...

		/// <summary>
		/// タスクコード
		/// </summary>
		private const string c_MyTaskCD = "UCSPingWatch";

		/// <summary>
		/// タスク名称
		/// </summary>
		private const string c_MyTaskName = "Ping Watching";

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

		#region Static Public Members...

		/// <summary>
		/// Ping監視の監視タスクを基に、モニタ定義ファイル（UCSPing.INI）の操作を行います。
		/// </summary>
		/// <param name="inINIWatchSRV">INIファイルを扱うオブジェクト</param>
		/// <param name="inUsePing">Ping監視タスクにて、Trueで使用、Falseで未使用</param>
		public static void SetConfigFromINIDownload(INIWatchSRV inINIWatchSRV, bool inUsePing)
		{
			// Turning Ping on installs the task only when no task with this code is registered
			// yet. It then saves a fresh INIPingWatch with Enable false, so no pings are sent
			// until that setting is switched on. Turning it off uninstalls without checking first.
			if (inUsePing == true)
			{
				if (inINIWatchSRV.FoundINIWatchTask(MyTaskCD) == null)
				{
					Install(inINIWatchSRV);

					INIPingWatch _INIPingWatch = new INIPingWatch();
					_INIPingWatch.Enable = false;
					_INIPingWatch.Save();
				}
			}
			else
			{
				Uninstall(inINIWatchSRV);
			}
		}

		/// <summary>
		/// 監視タスクを登録します。
		/// </summary>
		/// <param name="inINIWatchSRV">INIファイルを扱うオブジェクト</param>
		/// <returns>作成した INIWatchTask オブジェクト</returns>
		public static INIWatchTask Install(INIWatchSRV inINIWatchSRV)
		{
			// Unlike a lookup by code, this builds a new task object from inINIWatchSRV's own task
			// collection, which InstallTask then registers.
			INIWatchTask _INIWatchTask = new INIWatchTask(inINIWatchSRV.INIWatchTasks);

			_INIWatchTask.TaskCD = c_MyTaskCD;
			_INIWatchTask.TaskName = c_MyTaskName;
			_INIWatchTask.ModuleType = INIWatchTask.ModuleTypeCode.DLL;
			_INIWatchTask.WatchDLLType = INIWatchTask.WatchDLLTypeCode.UCSPingWatch;
			_INIWatchTask.IntervalSeconds = 300;
			_INIWatchTask.UseReturnCodeCheck = true;
			_INIWatchTask.NormalCodeList.Clear();
			// Clearing first leaves zero as the only normal return code, which every path of Watch
			// returns.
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
		/// Ping監視の監視タスクを実行するか判定します。
		/// </summary>
		/// <param name="inINIWatchSRV">INIファイルを扱うオブジェクト</param>
		/// <returns>False：インストールされていない、True：インストールされている</returns>
		public static bool EnablePingWatch(INIWatchSRV inINIWatchSRV)
		{
			// The task counts as enabled exactly when a registered task with this code is found.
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
		/// <param name="inINIPingWatch">ネットワーク監視（PING）情報ファイルを扱うオブジェクト</param>
		/// <param name="inEndpointOwner">IPアドレス情報</param>
		/// <param name="inNTServiceBase">サービスの親オブジェクト</param>
		/// <param name="inOwnerCD">Vital端末区分</param>
		public WTCPing(INIWatchSRV inINIWatchSRV, INIWatchTask inINIWatchTask, INIPingWatch inINIPingWatch, EndpointOwner inEndpointOwner, NTServiceBase inNTServiceBase, string inOwnerCD)
			: base(inINIWatchSRV, inINIWatchTask, inNTServiceBase, c_MyTaskCD, inOwnerCD)
		{
			this.m_INIPingWatch = inINIPingWatch;
			this.EndpointOwner = inEndpointOwner;

			// The initial "before" values assume enabled, master and owner present. A first cycle
			// in that state logs no transition messages, while a first cycle that is disabled,
			// slave or ownerless logs 2101, 2201 or 2301.
			this.m_1stWatch = true;
			this.m_BeforePingWatch = true;
			this.m_BeforeINIFileEnable = true;
			this.m_BeforeIsSlave = false;
			this.m_BeforeOwnerAvailable = true;
		}

		#endregion

		#region Override For Monitor...

		/// <summary>
		/// 監視のタスク処理です。
		/// </summary>
		public override int Watch()
		{
			#region 1st Watcher...

			// Start message 1000 is logged only on the first Watch call; clearing m_1stWatch also
			// tells Finally that Watch ran at least once.
			if (this.m_1stWatch == true)
			{
				this.LogWriterForWTC.WriteLogInformationMessage(1000);
				this.m_1stWatch = false;
			}

			#endregion

			EndpointAddress[] _EndpointAddresses;

			// Message 1001 is logged when watching switches from running to skipped, and 1002 when
			// it resumes; repeated cycles in the same state log nothing.
			if (this.ExecCheck(out _EndpointAddresses) == true)
			{
				if (this.m_BeforePingWatch == false)
				{
					this.LogWriterForWTC.WriteLogInformationMessage(1002);
					this.m_BeforePingWatch = true;
				}
			}
			else
			{
				if (this.m_BeforePingWatch == true)
				{
					this.LogWriterForWTC.WriteLogInformationMessage(1001);
					this.m_BeforePingWatch = false;
				}
				
				// A skipped cycle still returns ReturnCodeZero, so the task is not reported as
				// failing.
				return INIWatchTask.ReturnCodeZero;
			}

			// MaxNodeThreadCount is passed for both of the pool's two limit arguments.
			using (ThreadPool _ThreadPool = new ThreadPool(this, _EndpointAddresses, this.ActionWorker, this.ExceptionWorker, this.m_INIPingWatch.MaxNodeThreadCount, this.m_INIPingWatch.MaxNodeThreadCount))
			{
				_ThreadPool.Start();
			}

			return INIWatchTask.ReturnCodeZero;
		}

		

		/// <summary>
		/// Vital端末からの読込判定です。
		/// </summary>
		/// <param name="outEndpointAddresses">監視対象のエンドポイントアドレス配列</param>
		/// <returns>False：読込を停止する、True：監視をする</returns>
		private bool ExecCheck(out EndpointAddress[] outEndpointAddresses)
		{
			#region Result = true default 監視を行う場合

			// All three checks below run on every call even after one has failed, so each gate's
			// transition log stays current; any failing gate makes the result false.
			bool _Result = true;

			#endregion

			// This stays null unless an owner is present. It can be filled even when the result is
			// false, but Watch ignores it in that case.
			outEndpointAddresses = null;

			#region Check INI file enable / disable.

			if (this.m_INIPingWatch.Enable == true)
			{
				if (this.m_BeforeINIFileEnable == false)
				{
					this.LogWriterForWTC.WriteLogInformationMessage(2102);
					this.m_BeforeINIFileEnable = true;
				}
			}
			else
			{
				if (this.m_BeforeINIFileEnable == true)
				{
					this.LogWriterForWTC.WriteLogInformationMessage(2101);
					this.m_BeforeINIFileEnable = false;
				}
				_Result = false;
			}

			#endregion

			#region Check Slave / Master.

			if (this.IsSlave == true)
			{
				if (this.m_BeforeIsSlave == false)
				{
					this.LogWriterForWTC.WriteLogInformationMessage(2201);
					this.m_BeforeIsSlave = true;
				}
				_Result = false;
			}
			else
			{
				if (this.m_BeforeIsSlave == true)
				{
					this.LogWriterForWTC.WriteLogInformationMessage(2202);
					this.m_BeforeIsSlave = false;
				}
			}

			#endregion

			#region Check OwnerContact EndpointAddress Get.

			// EndpointOwner is read under the mutex named by MutexString. The addresses are copied
			// with ToArray, so pinging uses a snapshot and runs outside the lock.
			using (new WaitMutex(this.MutexString))
			{
				if(this.EndpointOwner == null)
				{
					if(this.m_BeforeOwnerAvailable == true)
					{
						this.LogWriterForWTC.WriteLogInformationMessage(2301);
						this.m_BeforeOwnerAvailable = false;
					}
					
					_Result = false;
				}
				else
				{
					if(this.m_BeforeOwnerAvailable == false)
					{
						this.LogWriterForWTC.WriteLogInformationMessage(2302);
						this.m_BeforeOwnerAvailable = true;
					}
					
					outEndpointAddresses = this.EndpointOwner.EndpointAddressList.ToArray();
				}
			}

			#endregion

			return _Result;
		}

		/// <summary>
		/// ThreadPool取得外部メソッド
		/// </summary>
		/// <param name="inState">状態</param>
		/// <param name="inThreadWorker">スレッド制御情報</param>
		internal void ActionWorker(object inState, ThreadWorker inThreadWorker)
		{
			// Each pool item is one EndpointAddress from the array built in ExecCheck.
			EndpointAddress _EndpointAddress = (EndpointAddress)inState;
			PING(_EndpointAddress);
		}

		/// <summary>
		/// モニタ処理
		/// </summary>
		/// <param name="inEndpointAddress">エンドポイント情報</param>
		private void PING(EndpointAddress inEndpointAddress)
		{
			string _FQDN;
			
			try
			{
				// A DNSRecoveryException during name resolution saves a record with 0 successes, 1
				// failure, -1 for minimum, maximum and average, and the exception message; then it
				// returns without pinging. Any other exception is rethrown to the caller.
				_FQDN = UCS.Common.DNSRecovery.GetIPAddress(this.GetDNSRecoveryMessageInfo(inEndpointAddress.RecoveryType, inEndpointAddress.CheckFQDNType), inEndpointAddress.ForUseEndpoint);
			}
			catch (DNSRecoveryException _DNSRecoveryException)
			{
				MNTPing _MNTPingFQDN = new MNTPing(WatcherTypeCode.Ping
												  , inEndpointAddress.EndpointOwner.OwnerID
												  , inEndpointAddress.EndpointOwner.OwnerCD
												  , inEndpointAddress.NodeID
												  , inEndpointAddress.ForDisplayEndpoint
												  , inEndpointAddress.ForUseEndpoint
												  , 0
												  , 1
												  , -1
												  , -1
												  , -1
												  , _DNSRecoveryException.Message);
				_MNTPingFQDN.SaveUCSMonitorFile();

				return;
			}
			catch
			{
				throw;
			}

			// One PingCheck, configured from the INI values, is reused for every attempt against
			// this address.
			PingCheck _PingCheck = new PingCheck();
			_PingCheck.FQDN = _FQDN;
			_PingCheck.Timeout = this.m_INIPingWatch.TimeoutMilliSeconds;
			_PingCheck.BufferSize = this.m_INIPingWatch.BufferSizeBytes;
			_PingCheck.Ttl = this.m_INIPingWatch.TTL;
			_PingCheck.Fragment = this.m_INIPingWatch.Fragment;

			long _RoundTripTimeTotal = 0;
			// Maximum starts at long.MinValue and minimum at long.MaxValue, so the first
			// successful reply replaces both.
			long _ResponceMaximum = long.MinValue;
			long _ResponceMinimum = long.MaxValue;
			int _Checked = 0;
			int _FailureCount = 0;

			StringBuilder _MessageBuffer = new StringBuilder();

			#region for...

			bool _1st = true;

			// There are RetryCount + 1 rounds of CheckCount pings each, with a sleep between
			// rounds but not before the first. Example: RetryCount 2 and CheckCount 3 allow up to
			// 9 pings, but a round with any success ends the loop.
			for (int i = 0; i < this.m_INIPingWatch.RetryCount + 1; i++)
			{
				// A stop request returns at once, and nothing is saved for this address.
				if (this.StateOfStopDemand == true)
				{
					return;
				}

				#region Sleep Interval...

				if (_1st == true)
				{
					_1st = false;
				}
				else
				{
					Thread.Sleep(this.m_INIPingWatch.RetryIntervalMilliSeconds);
				}
				
				#endregion
				
				for (int j = 0; j < this.m_INIPingWatch.CheckCount; j++)
				{
					if (this.StateOfStopDemand == true)
					{
						return;
					}


					// The time is taken before the ping, and it prefixes that attempt's line in
					// the result message.
					UTCDateTime _DateTime = UTCDateTime.NowDateTime;

					if (_PingCheck.Check() == true)
					{
						_Checked++;
						_RoundTripTimeTotal += _PingCheck.RoundTripTime;

						if (_ResponceMaximum < _PingCheck.RoundTripTime)
						{
							_ResponceMaximum = _PingCheck.RoundTripTime;
						}
						
						if (_ResponceMinimum > _PingCheck.RoundTripTime)
						{
							_ResponceMinimum = _PingCheck.RoundTripTime;
						}
					}
					else
					{
						// Warning 3000 is logged only for failures that carry an exception; plain
						// failures are only counted.
						if (_PingCheck.Exception != null)
						{
							StringBuilder _MessageBuilder = new StringBuilder();
							_MessageBuilder.Append("OwnerCD : ");
							_MessageBuilder.Append(inEndpointAddress.EndpointOwner.OwnerCD);
							_MessageBuilder.Append(Environment.NewLine);
							_MessageBuilder.Append("Display Point : ");
							_MessageBuilder.Append(inEndpointAddress.ForDisplayEndpoint);
							_MessageBuilder.Append(Environment.NewLine);
							_MessageBuilder.Append("End Point : ");
							_MessageBuilder.Append(inEndpointAddress.ForUseEndpoint);
							_MessageBuilder.Append(Environment.NewLine);
							_MessageBuilder.Append(Environment.NewLine);
							_MessageBuilder.Append(UserException.GetExceptionMessage(_PingCheck.Exception));

							this.LogWriterForWTC.WriteLogWarningMessage(3000, _MessageBuilder.ToString());
						}

						_FailureCount++;
					}

					// Every attempt, successful or not, adds a line that starts with a newline, so
					// the message begins with a line break.
					_MessageBuffer.Append(Environment.NewLine);
					_MessageBuffer.Append(_DateTime.ToDisplayLocalDateTime() + " " + _PingCheck.ResultMessage);
				}

				#region 1回でも成功していたら終了する

				// Failures from earlier rounds stay counted after a later success. Example: round
				// one fails 3 times, and round two has 1 success and 2 failures; the result is
				// _Checked 1 and _FailureCount 5.
				if (_Checked > 0)
				{
					break;
				}

				#endregion
			}

			#endregion

			long _ResponceAverage = -1;

			#region Calculate Average...

			// With no success, minimum, maximum and average are all reported as -1. Otherwise the
			// average uses integer division: a total of 25 ms over 2 replies gives 12.
			if (_Checked == 0)
			{
				_ResponceMaximum = -1;
				_ResponceMinimum = -1;
			}
			else
			{
				_ResponceAverage = _RoundTripTimeTotal / _Checked;
			}

			#endregion

			#region MNTPing_Save...

			MNTPing _MNTPing = new MNTPing(WatcherTypeCode.Ping
										 , inEndpointAddress.EndpointOwner.OwnerID
										 , inEndpointAddress.EndpointOwner.OwnerCD
										 , inEndpointAddress.NodeID
										 , inEndpointAddress.ForDisplayEndpoint
										 , inEndpointAddress.ForUseEndpoint
										 , _Checked
										 , _FailureCount
										 , _ResponceMinimum
										 , _ResponceMaximum
										 , _ResponceAverage
										 , _MessageBuffer.ToString());
			_MNTPing.SaveUCSMonitorFile();

			#endregion
		}

		/// <summary>
		/// 例外発生外部メソッド
		/// </summary>
		/// <param name="inException">例外</param>
		/// <param name="inState">情報</param>
		/// <param name="inThreadWorker">スレッド制御情報</param>
		internal void ExceptionWorker(Exception inException, object inState, ThreadWorker inThreadWorker)
		{
			this.LogWriterForWTC.WriteLogWarningMessage(9997, UserException.GetExceptionMessage(inException));
		}

		/// <summary>
		/// 終了化のタスク処理です。
		/// </summary>
		public override void Finally()
		{
			// End message 9000 is logged only if Watch ran at least once, pairing it with start
			// message 1000.
			if (this.m_1stWatch == false)
			{
				this.LogWriterForWTC.WriteLogInformationMessage(9000);
			}
		}
		#endregion
	}
}
