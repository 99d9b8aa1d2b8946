/*
 * Runs a periodic HTTP check for each endpoint address of the current owner and saves one monitor
 * record per endpoint. Watch first asks ExecCheck whether to run at all, which requires the INI
 * flag to be enabled, the instance not to be a slave and an owner to be present. ExecCheck also
 * copies the endpoint list under a named mutex, and Watch then hands that array to a worker pool
 * whose action callback is ActionWorker. Http repeats doHttpCheck in rounds, stops after the first
 * round with a success, and aggregates counts and round-trip times. doHttpCheck validates the URL,
 * resolves it through DNS recovery, checks the resolved address class and follows redirects by
 * hand when configured. The m_Before fields hold the last logged state so that each change is
 * logged once.
 */
using System;
using System.Linq;
using System.Text;
using lorrevia.com.Bridge.Common;
using lorrevia.com.UCS.Common;
using lorrevia.com.UCS.Monitor;

namespace lorrevia.com.UCS.Watch
{
    public class WTCHttp : WTCEndPointBase
    {
        private const string c_MyTaskCD = "UCSHttpWatch";
        private const string c_MyTaskName = "Http Watching";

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
        /// Registers the task only when HTTP use is requested and no task with this code exists
        /// yet, then saves a new HTTP watch settings entry with Enable false. An already registered
        /// task keeps its existing settings. When HTTP use is off, the task code is passed to
        /// UninstallTask without first checking that the task exists.
        /// </summary>
        public static void SetConfigFromINIDownload(INIWatchSRV inINIWatchSRV, bool inUseHttp)
        {
            if (inUseHttp == true)
            {
                if (inINIWatchSRV.FoundINIWatchTask(c_MyTaskCD) == null)
                {
                    Install(inINIWatchSRV);
                    INIHttpWatch newINIHttpWatch = new INIHttpWatch();
                    newINIHttpWatch.Enable = false;
                    newINIHttpWatch.Save();
                }
            }
            else
            {
                Uninstall(inINIWatchSRV);
            }
        }
        /// <summary>
        /// Builds the task definition with a 300 second interval and return code zero as the only
        /// normal code, installs it in the given server and returns that same object.
        /// </summary>
        public static INIWatchTask Install(INIWatchSRV inINIWatchSRV)
        {
            INIWatchTask newINIWatchTask = new INIWatchTask(inINIWatchSRV.INIWatchTasks);
            newINIWatchTask.TaskCD = c_MyTaskCD;
            newINIWatchTask.TaskName = c_MyTaskName;
            newINIWatchTask.ModuleType = INIWatchTask.ModuleTypeCode.DLL;
            newINIWatchTask.WatchDLLType = INIWatchTask.WatchDLLTypeCode.UCSHttpWatch;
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
        /// Reports only whether a task with this code is registered; it does not read the Enable
        /// setting.
        /// </summary>
        public static bool EnableHttpWatch(INIWatchSRV inINIWatchSRV)
        {
            if (inINIWatchSRV.FoundINIWatchTask(c_MyTaskCD) == null)
            {
                return false;
            }
            return true;
        }



        #region Data
        /// <summary>
        /// Settings read on every run: the enable flag, check and retry counts, retry interval,
        /// timeout and thread limits.
        /// </summary>
        private INIHttpWatch m_INIHttpWatch;
        /// <summary>
        /// Proxy settings shared by every HttpCheck this instance creates.
        /// </summary>
        private WebProxyInfo_HttpWatch m_WebProxyInfo_HttpWatch;

        /// <summary>
        /// Starts true; the first Watch call logs 1000 and clears it.
        /// </summary>
        private bool m_1stWatch;

        /// <summary>
        /// Last logged run/skip decision; it starts true so that the first skipped run logs 1001,
        /// and a run after a skip logs 1002.
        /// </summary>
        private bool m_BeforeHttpWatch;
        /// <summary>
        /// Starts true so that the first run with the INI flag off logs 2101.
        /// </summary>
        private bool m_BeforeINIFileEnable;
        /// <summary>
        /// Starts false so that the first run as a slave logs 2201.
        /// </summary>
        private bool m_BeforeIsSlave;
        /// <summary>
        /// Starts true so that the first run without an owner logs 2301.
        /// </summary>
        private bool m_BeforeOwnerAvailable;
        #endregion

        #region Structor
        public WTCHttp(INIWatchSRV inINIWatchSRV, INIWatchTask inINIWatchTask, INIHttpWatch inINIHttpWatch, EndpointOwner inEndpointOwner,
            NTServiceBase inNTServiceBase, string inOwnerCD)
            : base(inINIWatchSRV, inINIWatchTask, inNTServiceBase, MyTaskCD, inOwnerCD)
        {
            this.m_INIHttpWatch = inINIHttpWatch;
            this.m_WebProxyInfo_HttpWatch = new WebProxyInfo_HttpWatch();
            this.EndpointOwner = inEndpointOwner;

            this.m_1stWatch = true;

            this.m_BeforeHttpWatch = true;
            this.m_BeforeINIFileEnable = true;
            this.m_BeforeIsSlave = false;
            this.m_BeforeOwnerAvailable = true;
        }
        #endregion

        #region WatchBase
        /// <summary>
        /// Always returns return code zero, whether checks ran or were skipped. Failures of
        /// individual endpoints show up only in the saved monitor records and in the logs.
        /// </summary>
        public override int Watch()
        {
            if (m_1stWatch == true)
            {
                LogWriterForWTC.WriteLogInformationMessage(1000);
                m_1stWatch = false;
            }

            EndpointAddress[] endpointAddresses;
            if (ExecCheck(out endpointAddresses) == false)
            {
                if (m_BeforeHttpWatch == true)
                {
                    LogWriterForWTC.WriteLogInformationMessage(1001);
                    m_BeforeHttpWatch = false;
                }
                return INIWatchTask.ReturnCodeZero;
            }
            if (m_BeforeHttpWatch == false)
            {
                LogWriterForWTC.WriteLogInformationMessage(1002);
                m_BeforeHttpWatch = true;
            }

            // The pool receives the endpoint array, ActionWorker as the per-item action,
            // ExceptionWorker as the error callback, and the per-thread instance limit and thread
            // count from the settings. It is disposed when the using block ends after Start
            // returns.
            using (ThreadPool threadPool = new ThreadPool(this, endpointAddresses, ActionWorker, ExceptionWorker, this.m_INIHttpWatch.MaxInstanceCountPerThread,
                this.m_INIHttpWatch.MaxNodeThreadCount))
            {
                threadPool.Start();
            }

            return INIWatchTask.ReturnCodeZero;
        }
        /// <summary>
        /// All three conditions are evaluated on every call, even after one has already ruled the
        /// run out, so each m_Before flag tracks its own condition and logs its on/off pair
        /// (2101/2102, 2201/2202, 2301/2302) once per change. For example, INI disabled and owner
        /// missing in the same run logs both 2101 and 2301 and returns false. The out array can be
        /// filled even when false is returned, if only the INI flag or the slave state blocks the
        /// run.
        /// </summary>
        private bool ExecCheck(out EndpointAddress[] outEndpointAddresses)
        {
            bool execHttpWatch = true;
            outEndpointAddresses = null;

            if (this.m_INIHttpWatch.Enable == true)
            {
                if (m_BeforeINIFileEnable == false)
                {
                    LogWriterForWTC.WriteLogInformationMessage(2102);
                    m_BeforeINIFileEnable = true;
                }
            }
            else
            {
                if (m_BeforeINIFileEnable == true)
                {
                    LogWriterForWTC.WriteLogInformationMessage(2101);
                    m_BeforeINIFileEnable = false;
                }
                execHttpWatch = false;
            }

            if (this.IsSlave == true)
            {
                if (m_BeforeIsSlave == false)
                {
                    LogWriterForWTC.WriteLogInformationMessage(2201);
                    m_BeforeIsSlave = true;
                }
                execHttpWatch = false;
            }
            else
            {
                if (m_BeforeIsSlave == true)
                {
                    LogWriterForWTC.WriteLogInformationMessage(2202);
                    m_BeforeIsSlave = false;
                }
            }

            // The owner is read and its address list is copied into a new array while the named
            // mutex is held, so the workers iterate a fixed array rather than the live list.
            using (WaitMutex waitMutex = new WaitMutex(MutexString))
            {
                if (this.EndpointOwner == null)
                {
                    if (m_BeforeOwnerAvailable == true)
                    {
                        LogWriterForWTC.WriteLogInformationMessage(2301);
                        m_BeforeOwnerAvailable = false;
                    }
                    execHttpWatch = false;
                }
                else
                {
                    if (m_BeforeOwnerAvailable == false)
                    {
                        LogWriterForWTC.WriteLogInformationMessage(2302);
                        m_BeforeOwnerAvailable = true;
                    }

                    outEndpointAddresses = this.EndpointOwner.EndpointAddressList.ToArray();
                }
            }

            return execHttpWatch;
        }
        #region ActionWorker
        /// <summary>
        /// The pool state is cast to EndpointAddress, so any other state type throws here.
        /// </summary>
        internal void ActionWorker(object inState, ThreadWorker inThreadWorker)
        {
            this.Http((EndpointAddress)inState);
        }
        #region Http
        /// <summary>
        /// Runs at most RetryCount + 1 rounds of CheckCount checks each and stops after the first
        /// round that has any success. For example, RetryCount 2 and CheckCount 3 allow up to 9
        /// checks; if round one fails three times and round two has one OK, the result is
        /// successCount 1 and failCount 5. A stop demand abandons the endpoint without saving
        /// anything.
        /// </summary>
        private void Http(EndpointAddress inEndpointAddress)
        {
            long totalRoundTripTime = 0;
            // Sentinels chosen so that the first successful time replaces both; they are reset to
            // -1 below when no check succeeds.
            long maxRoundTripTime = Int64.MinValue;
            long minRoundTripTime = Int64.MaxValue;
            int successCount = 0;
            int failCount = 0;
            StringBuilder resultMessage = new StringBuilder();
            bool notFirstTime = false;
            for (int retry = 0; retry < this.m_INIHttpWatch.RetryCount + 1; retry++)
            {
                if (this.StateOfStopDemand)
                {
                    return;
                }
                if (notFirstTime)
                {
                    // The pause applies only between rounds, never before the first round or
                    // between checks within a round.
                    System.Threading.Thread.Sleep(this.m_INIHttpWatch.RetryIntervalMilliSeconds);
                }
                notFirstTime = true;

                for (int i = 0; i < this.m_INIHttpWatch.CheckCount; i++)
                {
                    if (this.StateOfStopDemand)
                    {
                        return;
                    }
                    UTCDateTime dateTime = UTCDateTime.NowDateTime;
                    HttpCheck httpCheck = doHttpCheck(inEndpointAddress);
                    if (this.StateOfStopDemand)
                    {
                        return;
                    }
                    // doHttpCheck returns null on a stop demand, or after it has already saved its
                    // own one-failure record for an invalid URL, DNS failure, wrong address class
                    // or redirect error. The endpoint then ends without the summary record below.
                    if (httpCheck == null)
                    {
                        return;
                    }

                    // Only status 200 counts as a success and contributes its round-trip time; any
                    // other status counts as a failure, but every check still appends a
                    // timestamped line.
                    if (httpCheck.HttpStatus == System.Net.HttpStatusCode.OK)
                    {
                        successCount++;
                        long workTime = httpCheck.RoundTripTime;
                        totalRoundTripTime += workTime;
                        if (maxRoundTripTime < workTime)
                        {
                            maxRoundTripTime = workTime;
                        }
                        if (minRoundTripTime > workTime)
                        {
                            minRoundTripTime = workTime;
                        }
                    }
                    else
                    {
                        failCount++;
                    }
                    resultMessage.Append(Environment.NewLine);
                    resultMessage.Append(dateTime.ToDisplayLocalDateTime() + " " + httpCheck.ResultMessage);
                }
                if (successCount > 0)
                {
                    break;
                }
            }
            // With no successes, min, max and average all become -1. Otherwise the average is
            // integer division of the summed successful times, for example 120 + 130 + 145 = 395
            // over 3 gives 131.
            long averageRoundTripTime = -1;
            if (successCount == 0)
            {
                maxRoundTripTime = -1;
                minRoundTripTime = -1;
            }
            else
            {
                averageRoundTripTime = totalRoundTripTime / successCount;
            }
            // One summary record per endpoint, holding the counts, the time statistics and the
            // accumulated per-check lines.
            new MNTHttp(WatcherTypeCode.HttpCheck, inEndpointAddress.EndpointOwner.OwnerID, inEndpointAddress.EndpointOwner.OwnerCD,
                inEndpointAddress.NodeID, inEndpointAddress.ForDisplayEndpoint, inEndpointAddress.ForUseEndpoint,
                successCount, failCount, minRoundTripTime, maxRoundTripTime, averageRoundTripTime, resultMessage.ToString()).SaveUCSMonitorFile();
        }
        /// <summary>
        /// Returns the HttpCheck of the final request, or null when a stop demand is seen or a
        /// failure record has already been saved here. Each pass of the loop resolves the current
        /// URL again, so a manually followed redirect to another host is resolved and
        /// address-checked before it is requested.
        /// </summary>
        private HttpCheck doHttpCheck(EndpointAddress inEndpointAddress)
        {
            int redirectCount = 0;
            Uri checkURL;
            CheckServerPort.CheckURLResult checkURLResult = CheckServerPort.CheckURL(inEndpointAddress.ForUseEndpoint, inEndpointAddress.CheckServerPort,
                CheckMethod.CheckURLTypeCode.RequireScheme, out checkURL);
            if (checkURLResult != CheckServerPort.CheckURLResult.Normal)
            {
                // Every failure record written by this method uses 0 successes, 1 failure and -1
                // for all three times.
                new MNTHttp(WatcherTypeCode.HttpCheck, inEndpointAddress.EndpointOwner.OwnerID, inEndpointAddress.EndpointOwner.OwnerCD,
                    inEndpointAddress.NodeID, inEndpointAddress.ForDisplayEndpoint, inEndpointAddress.ForUseEndpoint,
                    0, 1, -1, -1, -1, "Invalid URL :" + checkURLResult.ToString()).SaveUCSMonitorFile();
                return null;
            }

            Uri redirectURL = null;
            while (true)
            {
                if (this.StateOfStopDemand)
                {
                    return null;
                }

                DNSRecoveryURL dNSRecoveryURL = null;
                try
                {
                    // The recovery message info depends on the endpoint's recovery type and FQDN
                    // check type. Only DNSRecoveryException becomes a failure record; any other
                    // exception propagates out of this method.
                    dNSRecoveryURL = new DNSRecoveryURL(this.GetDNSRecoveryMessageInfo(inEndpointAddress.RecoveryType, inEndpointAddress.CheckFQDNType),
                        checkURL.ToString());
                    dNSRecoveryURL.ResolveURL();
                }
                catch (DNSRecoveryException ex)
                {
                    new MNTHttp(WatcherTypeCode.HttpCheck, inEndpointAddress.EndpointOwner.OwnerID, inEndpointAddress.EndpointOwner.OwnerCD,
                        inEndpointAddress.NodeID, inEndpointAddress.ForDisplayEndpoint, inEndpointAddress.ForUseEndpoint,
                        0, 1, -1, -1, -1, ex.Message).SaveUCSMonitorFile();
                    return null;
                }
                catch
                {
                    throw;
                }
                if (this.StateOfStopDemand)
                {
                    return null;
                }
                // ForNotPRINEZO must resolve to a non-private address and ForPRINEZO to a
                // private one; any other type skips the address check.
                if (inEndpointAddress.CheckFQDNType == CheckMethod.CheckFQDNTypeCode.ForNotPRINEZO)
                {
                    if (IPEnvironments.CheckPrivateIP(dNSRecoveryURL.IPAddress))
                    {
                        LogWriterForWTC.WriteLogWarningMessage(2420, checkURL.ToString(), checkURL.ToString());
                        new MNTHttp(WatcherTypeCode.HttpCheck, inEndpointAddress.EndpointOwner.OwnerID, inEndpointAddress.EndpointOwner.OwnerCD,
                            inEndpointAddress.NodeID, inEndpointAddress.ForDisplayEndpoint, inEndpointAddress.ForUseEndpoint,
                            0, 1, -1, -1, -1, "An invalid IP Address was returned from Redirect").SaveUCSMonitorFile();
                        return null;
                    }
                }
                else if (inEndpointAddress.CheckFQDNType == CheckMethod.CheckFQDNTypeCode.ForPRINEZO)
                {
                    if (IPEnvironments.CheckPrivateIP(dNSRecoveryURL.IPAddress) == false)
                    {
                        LogWriterForWTC.WriteLogWarningMessage(2420, checkURL.ToString(), checkURL.ToString());
                        new MNTHttp(WatcherTypeCode.HttpCheck, inEndpointAddress.EndpointOwner.OwnerID, inEndpointAddress.EndpointOwner.OwnerCD,
                            inEndpointAddress.NodeID, inEndpointAddress.ForDisplayEndpoint, inEndpointAddress.ForUseEndpoint,
                            0, 1, -1, -1, -1, "An invalid IP Address was returned from Redirect").SaveUCSMonitorFile();
                        return null;
                    }
                }

                // userAgent stays null when the endpoint does not ask for the configured user
                // agent.
                string userAgent = null;
                if (inEndpointAddress.UseHTTPUserAgent == true)
                {
                    userAgent = INIResource.Http_UserAgent_ResponseWatch;
                }
                // The request uses the URL and host name produced by DNS recovery, together with
                // the configured timeout and the shared proxy settings.
                HttpCheck httpCheck = new HttpCheck(dNSRecoveryURL.URL, dNSRecoveryURL.HostName, userAgent, inEndpointAddress.ForUseEndpoint,
                    this.m_INIHttpWatch.TimeoutMilliSeconds, this.m_WebProxyInfo_HttpWatch);
                // AutoFollow enables AllowAutoRedirect on the HttpCheck; Follow and every other
                // type disable it, so a redirect comes back as a result.
                if (inEndpointAddress.HttpAutoRedirectType == HttpAutoRedirectTypeCode.AutoFollow)
                {
                    httpCheck.AllowAutoRedirect = true;
                }
                else
                {
                    httpCheck.AllowAutoRedirect = false;
                }
                httpCheck.MaximumAutoRedirections = inEndpointAddress.MaximumAutoRedirections;
                // A successful Check, a failure without a redirect, and a redirect on an endpoint
                // not set to Follow all return the HttpCheck as it is. Only the Follow type goes
                // on to the manual redirect step.
                if (httpCheck.Check() == true)
                {
                    return httpCheck;
                }
                if (httpCheck.RedirectOccurred == false)
                {
                    return httpCheck;
                }
                if (inEndpointAddress.HttpAutoRedirectType != HttpAutoRedirectTypeCode.Follow)
                {
                    return httpCheck;
                }
                if (this.StateOfStopDemand)
                {
                    return null;
                }

                // Passes the current URL and the redirect location so that the new target is built
                // into redirectURL and validated with the same scheme and port rules as the first
                // URL.
                checkURLResult = CheckServerPort.CheckURL(checkURL, httpCheck.RedirectLocation, inEndpointAddress.CheckServerPort,
                      CheckMethod.CheckURLTypeCode.RequireScheme, ref redirectURL);
                if (checkURLResult != CheckServerPort.CheckURLResult.Normal)
                {
                    LogWriterForWTC.WriteLogWarningMessage(2430, checkURL.ToString(), httpCheck.RedirectLocation);
                    new MNTHttp(WatcherTypeCode.HttpCheck, inEndpointAddress.EndpointOwner.OwnerID, inEndpointAddress.EndpointOwner.OwnerCD,
                        inEndpointAddress.NodeID, inEndpointAddress.ForDisplayEndpoint, inEndpointAddress.ForUseEndpoint,
                        0, 1, -1, -1, -1, "Invalid URL :" + checkURLResult.ToString()).SaveUCSMonitorFile();
                    return null;
                }

                // The count rises after each valid redirect and is then compared with the limit.
                // With MaximumAutoRedirections 2, the first two redirects are followed and the
                // third ends with "Redirect Maximum Error".
                redirectCount++;
                if (redirectCount > inEndpointAddress.MaximumAutoRedirections)
                {
                    LogWriterForWTC.WriteLogWarningMessage(2410, checkURL.ToString(), redirectURL.ToString());
                    new MNTHttp(WatcherTypeCode.HttpCheck, inEndpointAddress.EndpointOwner.OwnerID, inEndpointAddress.EndpointOwner.OwnerCD,
                        inEndpointAddress.NodeID, inEndpointAddress.ForDisplayEndpoint, inEndpointAddress.ForUseEndpoint,
                        0, 1, -1, -1, -1, "Redirect Maximum Error").SaveUCSMonitorFile();
                    return null;
                }

                LogWriterForWTC.WriteLogInformationMessage(2400, checkURL.ToString(), redirectURL.ToString());
                // The next pass resolves and requests the redirect target.
                checkURL = redirectURL;
            }
        }
        #endregion
        #endregion

        #region ExceptionWorker
        /// <summary>
        /// Only logs warning 9997 with the exception text; this callback saves no monitor record
        /// for the endpoint.
        /// </summary>
        internal void ExceptionWorker(Exception inException, object inState, ThreadWorker inThreadWorker)
        {
            LogWriterForWTC.WriteLogWarningMessage(9997, UserException.GetExceptionMessage(inException));
        }
        #endregion
        #endregion

        /// <summary>
        /// Runs the base cleanup first, then logs 9000 only if Watch ran at least once.
        /// </summary>
        public override void Finally()
        {
            base.Finally();
            if (m_1stWatch == false)
            {
                this.LogWriterForWTC.WriteLogInformationMessage(9000);
            }
        }
    }
}
