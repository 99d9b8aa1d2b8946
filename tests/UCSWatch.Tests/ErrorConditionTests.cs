/*
 * Checks how the error-condition tables in UCSDefineUp.ini turn monitor readings into good or bad
 * statuses. The disk-space test runs one real task over several Watch calls and watches its
 * root-drive rows switch status and rewrite on interval. The other tests build readings directly
 * and pass them to StockMonitor constructors, then read WatcherStatusIsGood. In every table row
 * shown, the limit is the last field and the two fields before it are a from and to time.
 */
using System;
using System.Linq;
using lorrevia.com.Bridge.Common;
using lorrevia.com.UCS.Monitor;
using lorrevia.com.UCS.Watch;
using Xunit;

namespace UCSWatch.Tests
{
    public class ErrorConditionTests
    {
        [Fact]
        public void DiskSpaceTaskAlertsOnTheRootDriveAndRecovers()
        {
            // Both write intervals are 0 seconds, so an interval rewrite can happen on the very
            // next Watch.
            TestEnv.WriteINI("UCSDiskSpaceWatch.ini", "[Automatic]", "True", "[WriteMonitorIntervalSeconds]", "0", "[WriteMonitorIntervalSeconds_Short]", "0");
            // A file with no table sections sets no error conditions, so the root drive starts out
            // good.
            TestEnv.WriteINI("UCSDefineUp.ini");
            WTCDiskSpace wtc = new WTCDiskSpace(TestEnv.SRV(), TestEnv.Task("UCSDiskSpaceWatch", 30), TestEnv.Service, "OWN");
            // The same instance is watched throughout, so each Watch sees the status the previous
            // one left.
            wtc.Initialize();
            Mark mark = new Mark();
            wtc.Watch();
            Assert.Equal(new[] { "Status100_Good" }, doRootStatuses(mark));

            // Free space is always below 101 %.
            TestEnv.WriteINI("UCSDefineUp.ini", "[TBLErrorConditions_Node_DiskSpace]", "\"/\",\"\",\"\",\"101\"");
            mark = new Mark();
            wtc.Watch();
            Assert.Equal(new[] { "Status900_Bad" }, doRootStatuses(mark));
            // The switch to bad is written at once and logged as WTCBase code 3000 with
            // SwitchWrite for Disk[/].
            Assert.Contains("WTCBase#3000 | Disk[/] | SwitchWrite", mark.Log());

            TestEnv.WriteINI("UCSDefineUp.ini", "[TBLErrorConditions_Node_DiskSpace]", "\"/\",\"\",\"\",\"0\"");
            mark = new Mark();
            wtc.Watch();
            // With the limit lowered to 0, the first Watch afterwards writes no root row at all.
            Assert.Empty(doRootStatuses(mark));
            wtc.Watch();
            // mark is not renewed between the two Watch calls, so its rows cover both. The second
            // call writes two good root rows and logs code 3010 IntervalWrite1.
            Assert.Equal(new[] { "Status100_Good", "Status100_Good" }, doRootStatuses(mark));
            Assert.Contains("WTCBase#3010 | Disk[/] | IntervalWrite1", mark.Log());
        }

        private static string[] doRootStatuses(Mark inMark)
        {
            // Root rows are found by the quoted "/" field. The status is the fourth
            // comma-separated field with its quotes trimmed.
            return inMark.Rows("MNTDiskSpace").Where(row => row.Contains("\",\"/\",\"")).Select(row => row.Split(',')[3].Trim('"')).ToArray();
        }

        [Fact]
        public void NodeRowsWinAndTimeWindowsApply()
        {
            // CPU 0 has an all-day limit of 90, CPU 1 a limit from 08:00 to 09:00, and CPU 2 one
            // from 22:00 to 02:00, across midnight. The owner row sets an all-day limit of 10.
            TestEnv.WriteINI("UCSDefineUp.ini",
                "[TBLErrorConditions_Node_CPUBusy]", "\"0\",\"\",\"\",\"90\"", "\"1\",\"08:00\",\"09:00\",\"90\"", "\"2\",\"22:00\",\"02:00\",\"90\"",
                "[TBLErrorConditions_Owner_CPUBusy]", "\"\",\"\",\"\",\"10\"");
            WTCCPUBusy wtc = new WTCCPUBusy(TestEnv.SRV(), TestEnv.Task("UCSCPUBusyWatch", 40), TestEnv.Service, "OWN");
            // Each call builds a CPU reading of 50 at half past the given local hour. It returns
            // whether the stock monitor judged that reading good.
            Func<string, int, bool> good = (cpu, hour) =>
            {
                UTCDateTime time = new UTCDateTime(new DateTime(2026, 1, 1, hour, 30, 0, DateTimeKind.Local));
                MNTCPUBusy reading = new MNTCPUBusy(WatcherTypeCode.WatchTaskCommon, time, cpu, 50, time);
                new StockMonitor_CPUBusy(wtc, reading);
                return reading.WatcherStatusIsGood;
            };
            // CPU 0 at 12:30 is good: 50 is within 90.
            Assert.True(good("0", 12));
            // CPU 3 has no node row, so the owner limit of 10 makes 50 bad.
            Assert.False(good("3", 12));
            // CPU 1 at 08:30 is inside its window and good. At 12:30 the node row does not apply
            // and the owner limit makes it bad.
            Assert.True(good("1", 8));
            Assert.False(good("1", 12));
            // CPU 2 is good at 01:30 and 23:30 on both sides of midnight, and bad at 12:30.
            Assert.True(good("2", 1));
            Assert.True(good("2", 23));
            Assert.False(good("2", 12));
        }

        [Fact]
        public void EachKindIsJudgedByItsOwnMeasure()
        {
            // Physical and virtual memory share a limit of 40, disk sda has 70, and the custom row
            // limits Processor / % Processor Time at 75.
            TestEnv.WriteINI("UCSDefineUp.ini",
                "[TBLErrorConditions_Node_PhysicalMemory]", "\"\",\"\",\"\",\"40\"",
                "[TBLErrorConditions_Node_VirtualMemory]", "\"\",\"\",\"\",\"40\"",
                "[TBLErrorConditions_Node_DiskBusy]", "\"sda\",\"\",\"\",\"70\"",
                "[TBLErrorConditions_Node_Custom]", "\"Processor\",\"% Processor Time\",\"\",\"\",\"\",\"75\"");
            WTCCPUBusy wtc = new WTCCPUBusy(TestEnv.SRV(), TestEnv.Task("UCSCPUBusyWatch", 40), TestEnv.Service, "OWN");
            UTCDateTime now = UTCDateTime.NowDateTime;

            // With the same limit of 40, physical 1000/300 is expected bad while virtual 1000/500
            // is expected good.
            MNTPhysicalMemory physical = new MNTPhysicalMemory(WatcherTypeCode.MemoryCheck, now, 1000, 300, now);
            new StockMonitor_Memory_Physical(wtc, physical);
            MNTVirtualMemory virtualMemory = new MNTVirtualMemory(WatcherTypeCode.MemoryCheck, now, 1000, 500, now);
            new StockMonitor_Memory_Virtual(wtc, virtualMemory);
            // A busy value of exactly 70 against the limit of 70 is expected bad.
            MNTDiskBusy diskBusy = new MNTDiskBusy(WatcherTypeCode.WatchTaskCommon, now, "sda", 70, now);
            new StockMonitor_DiskBusy(wtc, diskBusy);
            // A custom reading of 74 stays under its limit of 75 and is expected good.
            MNTCustom0 custom = new MNTCustom0(WatcherTypeCode.Local, now, now, "", "", "", "#R_PerformanceMonitor", "Processor", "% Processor Time", "_Total", "",
                MNTCustomBase.CustomStatusCode.FromPerformanceMonitor, "", 74, 74, 74);
            new StockMonitor_PerformanceMonitor(wtc, custom);
            // Memory / Pages/sec matches no custom row, so even 99 is expected good.
            MNTCustom0 otherCounter = new MNTCustom0(WatcherTypeCode.Local, now, now, "", "", "", "#R_PerformanceMonitor", "Memory", "Pages/sec", "", "",
                MNTCustomBase.CustomStatusCode.FromPerformanceMonitor, "", 99, 99, 99);
            new StockMonitor_PerformanceMonitor(wtc, otherCounter);

            Assert.False(physical.WatcherStatusIsGood);
            Assert.True(virtualMemory.WatcherStatusIsGood);
            Assert.False(diskBusy.WatcherStatusIsGood);
            Assert.True(custom.WatcherStatusIsGood);
            Assert.True(otherCounter.WatcherStatusIsGood);
        }
    }
}
