/*
 * Drives single watch tasks directly, without the service loop: process, service, counter and
 * performance-monitor tasks plus a WTCBase_Object subclass, each built from INI files that TestEnv
 * writes into the shared output folder. A Mark taken before the calls under test limits the checks
 * to the log lines and monitor rows those calls append. Counter values are supplied through
 * UCSWatchDebug.ini, with DebugEnable set, under keys beginning with PM:.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using lorrevia.com.Bridge.Common;
using lorrevia.com.UCS.Watch;
using Xunit;

namespace UCSWatch.Tests
{
    public class WatchTaskTests
    {
        [Fact]
        public void TaskMessagesReachTheServiceLog()
        {
            Mark mark = new Mark();
            WTCProcess wtc = new WTCProcess(TestEnv.SRV(), TestEnv.Task("UCSProcessWatch", 21), TestEnv.Service, "OWN");
            wtc.Initialize();
            wtc.WriteMessage3000("Disk[/]", "SwitchWrite");
            wtc.LogWriterForWTC.WriteLogExceptionMessage(new InvalidOperationException("outer", new UserException("inner")));
            new LogWriterForWTC(TestEnv.Service, "Sub", "OWN").WriteLogLowMessage(5, "x");

            string log = mark.Log();
            // Each log line is tab-separated: level, the task name from the task row (TestEnv.Task
            // appends " Name"), the owner "OWN", then the message; Initialize writes the #1000
            // entry.
            Assert.Contains("\tInformation\tUCSProcessWatch Name\tOWN\tUCSProcessWatch#1000" + Environment.NewLine, log);
            Assert.Contains("\tWarning\tUCSProcessWatch Name\tOWN\tWTCBase#3000 | Disk[/] | SwitchWrite", log);
            // The inner exception is expected after " ---> ", the form Exception.ToString gives,
            // so the logged text carries the whole exception chain.
            Assert.Contains("\tException\tUCSProcessWatch Name\tOWN\tSystem.InvalidOperationException: outer ---> lorrevia.com.Bridge.Common.UserException: inner", log);
            // A writer built on its own logs under the name "Sub" and prefixes the numbered
            // message with UCSWatchSRV.
            Assert.Contains("\tLow\tSub\tOWN\tUCSWatchSRV#5 | x", log);
        }

        [Fact]
        public void ProcessTaskCountsProcessesAndRefusesSystem()
        {
            string probe = Path.Combine(TestEnv.Root, "ucsprobe");
            // A copy of sleep under another name gives processes whose name only this test's rows
            // match; the argument sets both run time and the command line the pattern checks.
            File.Copy("/bin/sleep", probe, true);
            // The first row counts processes by name; the second adds a display name given in
            // Base64 and a pattern that matches "ucsprobe 700" but not "ucsprobe 600"; the
            // "System" row is refused.
            TestEnv.WriteINI("UCSProcessWatch.ini", "[ProcessNames]", "\"ucsprobe\"",
                "\"ucsprobe\",\"True\",\"" + ConvertMethod.String2Base64_UTF8("probe 7xx") + "\",\"True\",\"ucsprobe 7\\d\\d\",\"True\"",
                "\"System\"", "[ProcessMonitorIntervalSeconds]", "3600");
            WTCProcess wtc = new WTCProcess(TestEnv.SRV(), TestEnv.Task("UCSProcessWatch", 21), TestEnv.Service, "OWN");
            Process first = Process.Start(probe, "600");
            Process second = null;
            try
            {
                // Gives the started process time to show up before Watch lists processes.
                Thread.Sleep(200);
                Mark mark = new Mark();
                wtc.Watch();
                // After doValues each row is name, count and display name: one ucsprobe runs, and
                // none matches the pattern yet.
                Assert.Equal(new[] { "\"ucsprobe\",\"1\",\"ucsprobe\"", "\"ucsprobe\",\"0\",\"probe 7xx\"" }, mark.Rows("MNTProcess").Select(doValues).ToArray());
                Assert.Contains("WTCBase_Object#2210 | \"System\",", mark.Log());
                Assert.Contains("Process is OS Kernel", mark.Log());

                second = Process.Start(probe, "700");
                Thread.Sleep(200);
                mark = new Mark();
                wtc.Watch();
                // Starting the 700 instance raises the name count to 2 and the pattern count to 1.
                Assert.Equal(new[] { "\"ucsprobe\",\"2\",\"ucsprobe\"", "\"ucsprobe\",\"1\",\"probe 7xx\"" }, mark.Rows("MNTProcess").Select(doValues).ToArray());

                mark = new Mark();
                wtc.Watch();
                // With counts unchanged and the 3600-second interval not passed, nothing is
                // written, and the System refusal is not logged again.
                Assert.Empty(mark.Rows("MNTProcess"));
                Assert.DoesNotContain("2210", mark.Log());
            }
            finally
            {
                first.Kill();
                if (second != null)
                {
                    second.Kill();
                }
            }
        }

        [Fact]
        public void ServiceTaskReportsTheMissingServiceListOnce()
        {
            TestEnv.WriteINI("UCSServiceWatch.ini", "[ServiceNames]", "cron");
            WTCService wtc = new WTCService(TestEnv.SRV(), TestEnv.Task("UCSServiceWatch", 20), TestEnv.Service, "OWN");
            Mark mark = new Mark();
            wtc.Watch();
            wtc.Watch();
            // The service list call throws NotImplementedException here; the failure must be
            // logged once although Watch runs twice, and no service rows are written.
            Assert.Single(Regex.Matches(mark.Log(), "WTCBase_Object#2020 \\| System.NotImplementedException"));
            Assert.Empty(mark.Rows("MNTService"));
        }

        [Fact]
        public void ObjectTaskReportsRecoveryFromAFailedWrite()
        {
            FailEveryOtherWriteTask wtc = new FailEveryOtherWriteTask();
            Mark mark = new Mark();
            wtc.Watch();
            wtc.Watch();
            wtc.Watch();
            Assert.Single(Regex.Matches(mark.Log(), "WTCBase_Object#2010 \\| svc"));
            // Writes go fail, succeed, fail: each failure logs #2210 with "down", and the success
            // between them logs #2010 once.
            Assert.Equal(2, Regex.Matches(mark.Log(), "WTCBase_Object#2210 \\| svc \\| down").Count);
        }

        /// <summary>
        /// One service instance whose write fails, succeeds, fails, and so on.
        /// </summary>
        private class FailEveryOtherWriteTask : WTCBase_Object
        {
            private int m_Writes;

            public FailEveryOtherWriteTask()
                : base(TestEnv.SRV(), TestEnv.Task("UCSServiceWatch", 20), TestEnv.Service, "UCSServiceWatch", "OWN")
            {
            }

            protected override InstanceObject[] Object_GetInstances()
            {
                return new InstanceObject[] { new InstanceObject_Service("svc") };
            }

            protected override bool Object_WriteInstance(InstanceObject inInstanceObject, out string outErrorMessage)
            {
                outErrorMessage = "down";
                // The prefix increment makes the first call's count 1, which fails; the second, 2,
                // succeeds.
                return ++m_Writes % 2 == 0;
            }
        }

        [Fact]
        public void CounterTasksWriteRecordsFromCounterValues()
        {
            TestEnv.WriteINI("UCSWatchDebug.ini", "[DebugEnable]", "True",
                "[PM:Processor/% Processor Time/_Total]", "42",
                "[PM:PhysicalDisk/% Disk Time/sda]", "250", "[PM:PhysicalDisk/% Idle Time/sda]", "40",
                "[PM:Network Interface/Current Bandwidth/lo]", "10000000", "[PM:Network Interface/Bytes Received/sec/lo]", "1000",
                "[PM:Network Interface/Bytes Sent/sec/lo]", "2000");
            TestEnv.WriteINI("UCSCPUBusyWatch.ini", "[Automatic]", "False", "[Average]", "True");
            TestEnv.WriteINI("UCSDiskBusyWatch.ini", "[Automatic]", "False", "[PhysicalDiskNames]", "sda");
            TestEnv.WriteINI("UCSNetworkBusyWatch.ini", "[Automatic]", "False", "[NICNames]", "lo");
            TestEnv.WriteINI("UCSDefineUp.ini");
            WTCBase[] tasks = new WTCBase[]
            {
                new WTCCPUBusy(TestEnv.SRV(), TestEnv.Task("UCSCPUBusyWatch", 40), TestEnv.Service, "OWN"),
                new WTCDiskBusy(TestEnv.SRV(), TestEnv.Task("UCSDiskBusyWatch", 31), TestEnv.Service, "OWN"),
                new WTCNetworkBusy(TestEnv.SRV(), TestEnv.Task("UCSNetworkBusyWatch", 60), TestEnv.Service, "OWN"),
            };
            Mark mark = new Mark();
            foreach (WTCBase task in tasks)
            {
                task.Watch();
            }
            // The first sample only primes the counters.
            Assert.Empty(mark.Rows("MNTCPUBusy").Concat(mark.Rows("MNTDiskBusy")).Concat(mark.Rows("MNTNetwork")));
            foreach (WTCBase task in tasks)
            {
                task.Watch();
            }
            // doTime reads the fifth field of the same row, so this pins the row's shape, the
            // Average label and the value 42 rather than a particular time.
            Assert.EndsWith("\"Status100_Good\",\"" + doTime(mark.Rows("MNTCPUBusy").Single(), 4) + "\",\"Average\",\"42\"", mark.Rows("MNTCPUBusy").Single());
            // The disk row carries 60, which is 100 minus the 40 idle time; the 250 disk time is
            // not written.
            Assert.EndsWith(",\"sda\",\"60\"", mark.Rows("MNTDiskBusy").Single());
            // Network values pass through unchanged: bandwidth, bytes received and bytes sent.
            Assert.EndsWith(",\"lo\",\"10000000\",\"1000\",\"2000\"", mark.Rows("MNTNetwork").Single());
            Assert.StartsWith("\"MNTNetwork\",\"WatchTaskCommon\",", mark.Rows("MNTNetwork").Single());
        }

        [Fact]
        public void PerformanceCounterTaskWritesCustomRecordsAndFallsBackFromRate()
        {
            // Three counter rows: _Total, instance 0 marked ToRate, and a disabled instance 1 that
            // must never be logged.
            TestEnv.WriteINI("UCSPerformanceMonitorWatch.ini", "[WriteMonitorIntervalSeconds]", "3600", "[WatchCounterInfos]",
                "\"True\",\"Processor\",\"% Processor Time\",\"_Total\"",
                "\"True\",\"Processor\",\"% Processor Time\",\"0\",\"ToRate\"",
                "\"False\",\"Processor\",\"% Processor Time\",\"1\"");
            // Instance 0 gets three values, 50, 60 and 150, on the lines under its key.
            TestEnv.WriteINI("UCSWatchDebug.ini", "[DebugEnable]", "True", "[PM:Processor/% Processor Time/0]", "50", "60", "150");
            TestEnv.WriteINI("UCSDefineUp.ini");
            WTCPerformanceMonitor wtc = new WTCPerformanceMonitor(TestEnv.SRV(), TestEnv.Task("UCSPerformanceMonitorWatch", 90), TestEnv.Service, "OWN");
            Mark mark = new Mark();
            wtc.Initialize();
            Thread.Sleep(500);
            wtc.Watch();
            Assert.Empty(mark.Rows("MNTCustom0").Concat(mark.Rows("MNTCustom1")));
            for (int index = 0; index < 5; index++)
            {
                wtc.Watch();
            }

            string log = mark.Log();
            Assert.Contains("UCSPerformanceMonitorWatch#4100 | Processor | _Total | % Processor Time", log);
            Assert.DoesNotContain("| Processor | 1 |", log);
            // The #4000 entry for instance 0 must appear exactly once across all six Watch calls.
            Assert.Single(Regex.Matches(log, "UCSPerformanceMonitorWatch#4000 \\| Processor \\| % Processor Time \\| % Processor Time \\| 0"));
            Assert.Contains("\"#R_PerformanceMonitor\",\"Processor\",\"% Processor Time\",\"_Total\",\"\",\"FromPerformanceMonitor\"", mark.Rows("MNTCustom0").First());
            // The single instance-0 record ends with 60 three times and the ToRate marker, while
            // the _Total record is marked FromPerformanceMonitor.
            Assert.EndsWith("\"60\",\"60\",\"60\",\"ToRate\"", mark.Rows("MNTCustom1").Single());
        }

        private static string doValues(string inRow)
        {
            // Drops the first three comma-separated fields of a row and keeps the values after
            // them.
            return string.Join(",", inRow.Split(',').Skip(3));
        }

        private static string doTime(string inRow, int inIndex)
        {
            return inRow.Split(',')[inIndex].Trim('"');
        }
    }
}
