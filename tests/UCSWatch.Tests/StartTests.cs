/*
 * Runs the whole service on a Unix host through a subclass that exposes its protected start and
 * stop, with INI files giving zero start waits, a one-second watch interval and four tasks, two of
 * them shell scripts. After about three and a half seconds of running, the test reads what was
 * appended to the Log and Monitor folders and checks the ping record and each task's entries.
 */
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using lorrevia.com.UCS.NTService;
using Xunit;

namespace UCSWatch.Tests
{
    public class StartTests
    {
        private class TestService : UCSWatchSRV
        {
            public void Start()
            {
                OnStart(new string[0]);
            }

            public new void Stop()
            {
                OnStop();
            }
        }

        /// <summary>
        /// Writes a /bin/sh script into the output folder and waits for chmod +x to finish, so the
        /// file is executable before any task runs it; the returned full path goes into a task row.
        /// </summary>
        private static string doScript(string inName, string inBody)
        {
            string path = Path.Combine(TestEnv.Root, inName);
            File.WriteAllText(path, "#!/bin/sh\n" + inBody + "\n");
            Process.Start("chmod", "+x " + path).WaitForExit();
            return path;
        }

        [Fact]
        public void ServiceRunsItsTasksAndStopsThem()
        {
            string exit3 = doScript("exit3.sh", "exit 3");
            // exec makes sleep replace the shell, so the watched process is sleep itself and
            // outlives the test's 3.5-second run.
            string slow = doScript("slow.sh", "exec sleep 30");
            TestEnv.WriteINI("UCSWatchSRV.ini", "[ServiceStartWaitSeconds_Boot]", "0", "[ServiceStartWaitSeconds_Quick]", "0",
                "[ServiceWatchIntervalSeconds]", "1");
            TestEnv.WriteINI("UCSWatchTasks.ini", "[WatchTasks]",
                "\"UCSPingWatch\",\"Ping Watching\",\"20\",\"10\",\"1\",\"True\",\"\"\"0\"\"\",\"-1\"",
                "\"ExitThree\",\"Exit Three\",\"10\",\"" + exit3 + "\",\"1\",\"True\",\"\"\"0\"\"\",\"5\"",
                "\"Slow\",\"Slow Program\",\"10\",\"" + slow + "\",\"1\",\"False\",\"\",\"1\"",
                "\"UCSTextLogWatch\",\"Text Log\",\"20\",\"70\",\"60\",\"True\",\"\"\"0\"\"\",\"-1\"");
            TestEnv.WriteINI("UCSPingWatch.ini", "[EndpointAddresses]", "\"node1\",\"loopback\",\"127.0.0.1\"", "[CheckCount]", "1", "[RetryCount]", "0");
            TestEnv.WriteINI("UCSDefineUp.ini");
            Mark mark = new Mark();
            TestService service = new TestService();
            try
            {
                service.Start();
                Thread.Sleep(3500);
            }
            finally
            {
                // Stop runs even if Start throws, and the task list is removed so later tests
                // sharing this INI folder do not pick up these four tasks.
                service.Stop();
                TestEnv.DeleteINI("UCSWatchTasks.ini");
            }

            string log = mark.Log();
            // Takes the first ten comma-separated fields of the first MNTPing row; their tail must
            // be the endpoint row from UCSPingWatch.ini, then CheckCount 1 and RetryCount 0.
            Assert.EndsWith(",\"node1\",\"loopback\",\"127.0.0.1\",\"1\",\"0\"", string.Join(",", mark.Rows("MNTPing").First().Split(',').Take(10)));
            Assert.Contains("UCSWatchSRV#2000 | ExitThree | 3", log);
            Assert.Contains("UCSWatchSRV#2100 | Slow | 1", log);
            Assert.Contains("UCSWatchSRV#1200 | UCSTextLogWatch | UCSTextLogWatch", log);
            Assert.Contains("UCSPingWatch#1000", log);
            Assert.Contains("UCSPingWatch#9000", log);
            foreach (string taskCD in new[] { "UCSPingWatch", "ExitThree", "Slow" })
            {
                Assert.Contains("UCSWatchSRV#1100 | " + taskCD, log);
                Assert.Contains("UCSWatchSRV#9100 | " + taskCD, log);
            }
            Assert.True(log.IndexOf("UCSWatchSRV#1000") < log.IndexOf("UCSWatchSRV#9000"));
        }
    }
}
