/*
 * Runs a periodic TCP port reachability watch over every endpoint address of one owner and writes
 * a monitor record per address. Watch first calls ExecCheck, which checks the INI enable flag,
 * slave status and owner availability, and copies the address list under a mutex. If all checks
 * pass, the addresses go to a ThreadPool whose workers call ActionWorker, and through it TCPPort,
 * once per address. The m_Before fields remember the last seen state of each check, so an
 * information log is written only when that state changes, not on every run. Static members
 * register and remove the task in the watch service configuration.
 */
using System;
using System.Linq;
using System.Text;
using System.Threading;
using System.Net;
using lorrevia.com.UCS.Common;
using lorrevia.com.UCS.Monitor;
using lorrevia.com.Bridge.Common;
using lorrevia.com.UCS.NTService;

namespace lorrevia.com.UCS.Watch
{
    public class WTCTCPPort : WTCEndPointBase
    {
        private const string c_MyTaskCD = "UCSTCPPortWatch";
        private const string c_MyTaskName = "TCP Port Watching";

        /// <summary>
        /// Supplies enable flag, thread limits, timeout, retry and check counts read on every run.
        /// </summary>
        private INITCPPortWatch m_INITCPPortWatch = null;
        /// <summary>
        /// Cleared by the first Watch call; Finally only writes its closing log if a watch actually
        /// ran.
        /// </summary>
        private bool m_1stWatch = true;
        private bool m_BeforeTCPPortWatch = true;
        private bool m_BeforeINIFileEnable = true;
        private bool m_BeforeIsSlave = false;
        private bool m_BeforeOwnerAvailable = true;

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

        public override string TaskCD
        {
            get
            {
                return MyTaskCD;
            }
        }

        public override string TaskName
        {
            get
            {
                return MyTaskName;
            }
        }

        /// <summary>
        /// When TCP port watching is wanted and no task with this code is registered yet, it
        /// registers the task and saves a new config with Enable false. The watch is then installed
        /// but does nothing until the config is enabled. When not wanted, the task is removed
        /// whether or not it exists.
        /// </summary>
        public static void SetConfigFromINIDownload(INIWatchSRV inINIWatchSRV, bool inUseTCPPort)
        {
            if (inUseTCPPort)
            {
                if (inINIWatchSRV.FoundINIWatchTask(MyTaskCD) == null)
                {
                    Install(inINIWatchSRV);
                    INITCPPortWatch tINITCPPortWatch = new INITCPPortWatch();
                    tINITCPPortWatch.Enable = false;
                    tINITCPPortWatch.Save();
                }
            }
            else
            {
                Uninstall(inINIWatchSRV);
            }
        }

        /// <summary>
        /// Registers a DLL task that runs every 300 seconds, treats only return code zero as normal
        /// and uses a maximum runtime of -1.
        /// </summary>
        public static INIWatchTask Install(INIWatchSRV inINIWatchSRV)
        {
            INIWatchTask newINIWatchTask = new INIWatchTask(inINIWatchSRV.INIWatchTasks);
            newINIWatchTask.TaskCD = c_MyTaskCD;
            newINIWatchTask.TaskName = c_MyTaskName;
            newINIWatchTask.ModuleType = INIWatchTask.ModuleTypeCode.DLL;
            newINIWatchTask.WatchDLLType = INIWatchTask.WatchDLLTypeCode.UCSTCPPortWatch;
            newINIWatchTask.IntervalSeconds = 300;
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
        /// Reports only whether the task is registered; it does not read the config's Enable flag.
        /// </summary>
        public static bool EnableTCPPortWatch(INIWatchSRV inINIWatchSRV)
        {
            if (inINIWatchSRV.FoundINIWatchTask(c_MyTaskCD) == null)
            {
                return false;
            }
            return true;
        }

        public WTCTCPPort(INIWatchSRV inINIWatchSRV, INIWatchTask inINIWatchTask, INITCPPortWatch inINITCPPortWatch, EndpointOwner inEndpointOwner, NTServiceBase inNTServiceBase, string inOwnerCD)
            : base(inINIWatchSRV, inINIWatchTask, inNTServiceBase, c_MyTaskCD, inOwnerCD)
        {
            m_INITCPPortWatch = inINITCPPortWatch;
            EndpointOwner = inEndpointOwner;
        }

        /// <summary>
        /// Always returns zero, so a disabled, slave or owner-less run is not reported as an
        /// abnormal return code.
        /// </summary>
        public override int Watch()
        {
            if (m_1stWatch)
            {
                LogWriterForWTC.WriteLogInformationMessage(1000);
                m_1stWatch = false;
            }

            EndpointAddress[] tEndpointAddresses;
            if (ExecCheck(out tEndpointAddresses))
            {
                // Log 1002 only when passing after a failed run, and log 1001 only on the first
                // failing run, so repeated runs in one state stay quiet.
                if (!m_BeforeTCPPortWatch)
                {
                    LogWriterForWTC.WriteLogInformationMessage(1002);
                    m_BeforeTCPPortWatch = true;
                }
            }
            else
            {
                if (m_BeforeTCPPortWatch)
                {
                    LogWriterForWTC.WriteLogInformationMessage(1001);
                    m_BeforeTCPPortWatch = false;
                }
                return INIWatchTask.ReturnCodeZero;
            }

            // Every address becomes one work item; the INI limits bound instances per thread and
            // the node thread count.
            using (ThreadPool tThreadPool = new ThreadPool(this, tEndpointAddresses, ActionWorker, ExceptionWorker, m_INITCPPortWatch.MaxInstanceCountPerThread, m_INITCPPortWatch.MaxNodeThreadCount))
            {
                tThreadPool.Start();
            }

            return INIWatchTask.ReturnCodeZero;
        }

        /// <summary>
        /// All three checks always run, even after one has failed, so each state-change log stays
        /// current. A false result still leaves the addresses set when the owner exists, but Watch
        /// ignores them in that case.
        /// </summary>
        private bool ExecCheck(out EndpointAddress[] outEndpointAddresses)
        {
            bool tResult = true;
            outEndpointAddresses = null;

            if (m_INITCPPortWatch.Enable)
            {
                if (!m_BeforeINIFileEnable)
                {
                    LogWriterForWTC.WriteLogInformationMessage(2102);
                    m_BeforeINIFileEnable = true;
                }
            }
            else
            {
                if (m_BeforeINIFileEnable)
                {
                    LogWriterForWTC.WriteLogInformationMessage(2101);
                    m_BeforeINIFileEnable = false;
                }

                tResult = false;
            }

            if (IsSlave)
            {
                if (!m_BeforeIsSlave)
                {
                    LogWriterForWTC.WriteLogInformationMessage(2201);
                    m_BeforeIsSlave = true;
                }
                tResult = false;
            }
            else
            {
                if (m_BeforeIsSlave)
                {
                    LogWriterForWTC.WriteLogInformationMessage(2202);
                    m_BeforeIsSlave = false;
                }
            }

            // EndpointOwner is read and its list copied while holding the named mutex, so the pool
            // works on an array taken in one step rather than the live list.
            using (new WaitMutex(MutexString)) // LOCK
            {
                if (EndpointOwner == null)
                {
                    if (m_BeforeOwnerAvailable)
                    {
                        LogWriterForWTC.WriteLogInformationMessage(2301);
                        m_BeforeOwnerAvailable = false;
                    }
                    tResult = false;
                }
                else
                {
                    if (!m_BeforeOwnerAvailable)
                    {
                        LogWriterForWTC.WriteLogInformationMessage(2302);
                        m_BeforeOwnerAvailable = true;
                    }
                    outEndpointAddresses = EndpointOwner.EndpointAddressList.ToArray();
                }
            } // UNLOCK

            return tResult;
        }

        /// <summary>
        /// The pool passes each EndpointAddress as the untyped state object; any other state type
        /// fails this cast.
        /// </summary>
        internal void ActionWorker(object inState, ThreadWorker inThreadWorker)
        {
            EndpointAddress tEndpointAddress = (EndpointAddress)inState;
            TCPPort(tEndpointAddress);
        }

        /// <summary>
        /// Resolves the FQDN, probes the port in rounds, and saves one monitor record with counts
        /// and round-trip times.
        /// </summary>
        private void TCPPort(EndpointAddress inEndpointAddress)
        {
            DNSRecoveryFQDN tDNSRecoveryFQDN;
            try
            {
                tDNSRecoveryFQDN = new DNSRecoveryFQDN(GetDNSRecoveryMessageInfo(inEndpointAddress.RecoveryType, inEndpointAddress.CheckFQDNType), inEndpointAddress.TCPPortInfo.FQDN);
                tDNSRecoveryFQDN.ResolveFQDN();
            }
            catch (DNSRecoveryException tDNSRecoveryException)
            {
                // A resolution failure is recorded as 0 OK, 1 NG, all times -1, with the exception
                // message as detail, and no port check is made.
                new MNTTCPPort(WatcherTypeCode.UCSTCPPortWatch, inEndpointAddress.EndpointOwner.OwnerID, inEndpointAddress.EndpointOwner.OwnerCD, inEndpointAddress.NodeID, inEndpointAddress.ForDisplayEndpoint, inEndpointAddress.TCPPortInfo, 0, 1, -1, -1, -1, tDNSRecoveryException.Message).SaveUCSMonitorFile();
                return;
            }
            catch
            {
                throw;
            }

            TCPPortCheck tTCPPortCheck = new TCPPortCheck(tDNSRecoveryFQDN.IPAddress, inEndpointAddress.TCPPortInfo.PortNumber, m_INITCPPortWatch.TimeoutMilliSeconds);
            long tRoundTripTimeTotal = 0;
            // Start at the extreme values so the first successful time replaces both.
            long tMaximumRoundTripTime = long.MinValue;
            long tMinimumRoundTripTime = long.MaxValue;

            int tOKCountTotal = 0;
            int tNGCountTotal = 0;
            StringBuilder tDetailMessage = new StringBuilder();

            bool tFirstLoop = true;
            // Up to RetryCount + 1 rounds of CheckCount checks each. For example, with RetryCount
            // 2 and CheckCount 3, if round one fails three times and round two succeeds once, the
            // loop stops after six checks with OK 1 and NG 5.
            for (int i = 0 ; i < m_INITCPPortWatch.RetryCount + 1 ; i++)
            {
                // A stop request returns without saving any record for this address.
                if (StateOfStopDemand)
                {
                    return;
                }

                if (tFirstLoop)
                {
                    tFirstLoop = false;
                }
                else
                {
                    // The pause comes only before the second and later rounds, never before the
                    // first.
                    Thread.Sleep(m_INITCPPortWatch.RetryIntervalMilliSeconds);
                }

                for (int j = 0 ; j < m_INITCPPortWatch.CheckCount ; j++)
                {
                    if (StateOfStopDemand)
                    {
                        return;
                    }

                    UTCDateTime tCheckDateTime = UTCDateTime.NowDateTime;

                    if (tTCPPortCheck.Check())
                    {
                        tOKCountTotal++;
                        long tRoundTripTime = tTCPPortCheck.RoundTripTime;
                        tRoundTripTimeTotal += tRoundTripTime;

                        if (tMaximumRoundTripTime < tRoundTripTime)
                        {
                            tMaximumRoundTripTime = tRoundTripTime;
                        }
                        if (tMinimumRoundTripTime > tRoundTripTime)
                        {
                            tMinimumRoundTripTime = tRoundTripTime;
                        }
                    }
                    else
                    {
                        tNGCountTotal++;
                    }

                    tDetailMessage.Append(Environment.NewLine);
                    // Every check adds a line with its local timestamp and result, failures
                    // included.
                    tDetailMessage.Append(tCheckDateTime.ToDisplayLocalDateTime() + " " + tTCPPortCheck.ResultMessage);
                }

                // Counts are totals across rounds, so any success so far ends the retries.
                if (tOKCountTotal > 0)
                {
                    // Complete if OK is even a part
                    break;
                }
            }

            long tAverageRoundTripTime = -1;
            if (tOKCountTotal == 0)
            {
                // Cannot even take a measure if NG
                tMaximumRoundTripTime = -1;
                tMinimumRoundTripTime = -1;
            }
            else
            {
                // Integer division drops the fraction; for example, times 10 and 15 give 25 / 2 =
                // 12.
                tAverageRoundTripTime = tRoundTripTimeTotal / tOKCountTotal;
            }

            new MNTTCPPort(WatcherTypeCode.UCSTCPPortWatch, inEndpointAddress.EndpointOwner.OwnerID, inEndpointAddress.EndpointOwner.OwnerCD, inEndpointAddress.NodeID, inEndpointAddress.ForDisplayEndpoint, inEndpointAddress.TCPPortInfo, tOKCountTotal, tNGCountTotal, tMinimumRoundTripTime, tMaximumRoundTripTime, tAverageRoundTripTime, tDetailMessage.ToString()).SaveUCSMonitorFile();
        }

        /// <summary>
        /// Logs a warning for an exception raised while working an item; nothing is written to the
        /// monitor file here.
        /// </summary>
        internal void ExceptionWorker(Exception inException, object inState, ThreadWorker inThreadWorker)
        {
            LogWriterForWTC.WriteLogWarningMessage(9997, UserException.GetExceptionMessage(inException));
        }

        /// <summary>
        /// Runs the base cleanup first, then writes the closing log only if Watch ran at least
        /// once.
        /// </summary>
        public override void Finally()
        {
            base.Finally();
            if (!m_1stWatch)
            {
                LogWriterForWTC.WriteLogInformationMessage(9000);
            }
        }
    }
}
