/*
 * Checks when StockMonitor_CPUBusy holds CPU readings and when it writes them as MNTCPUBusy rows.
 * The settings give a 600-second normal interval, a 60-second short one and a threshold row under
 * which 80 and 90 come out Bad and 10 to 30 come out Good. Readings sit at fixed seconds after
 * 10:00 UTC, and a new Mark before each step isolates the rows that step appends.
 */
using System;
using System.IO;
using System.Linq;
using lorrevia.com.Bridge.Common;
using lorrevia.com.UCS.Monitor;
using lorrevia.com.UCS.Watch;
using Xunit;

namespace UCSWatch.Tests
{
    public class StockMonitorTests
    {
        private static readonly DateTime s_Base = new DateTime(2026, 1, 1, 10, 0, 0, DateTimeKind.Utc);

        private WTCCPUBusy m_WTC;

        public StockMonitorTests()
        {
            // Refresh runs after the write so INICPUBusyWatch holds these interval values before
            // the task is built.
            TestEnv.WriteINI("UCSCPUBusyWatch.ini", "[WriteMonitorIntervalSeconds]", "600", "[WriteMonitorIntervalSeconds_Short]", "60",
                "[WriteMonitorShortIntervalOutputNumber]", "2");
            INICPUBusyWatch.Refresh();
            TestEnv.WriteINI("UCSDefineUp.ini", "[TBLErrorConditions_Node_CPUBusy]", "\"\",\"\",\"\",\"50\"");
            m_WTC = new WTCCPUBusy(TestEnv.SRV(), TestEnv.Task("UCSCPUBusyWatch", 40), TestEnv.Service, "OWN");
        }

        /// <summary>
        /// The reading ends inSeconds after s_Base and starts ten seconds earlier, for instance
        /// "0"; e.g. doReading(300, 80) ends at 10:05:00 and shows in doRows as "100500
        /// Status900_Bad 80".
        /// </summary>
        private static MNTCPUBusy doReading(double inSeconds, float inValue)
        {
            DateTime time = s_Base.AddSeconds(inSeconds);
            return new MNTCPUBusy(WatcherTypeCode.WatchTaskCommon, new UTCDateTime(time.AddSeconds(-10)), "0", inValue, new UTCDateTime(time));
        }

        /// <summary>
        /// The written rows as "time status value".
        /// </summary>
        private static string[] doRows(Mark inMark)
        {
            // Strips quotes, keeps rows whose third field carries the test date, and joins that
            // field's HHmmss part, the status from the fourth field and the value from the
            // seventh.
            return inMark.Rows("MNTCPUBusy").Select(row => row.Replace("\"", "").Split(','))
                .Where(items => items[2].StartsWith("20260101"))
                .Select(items => items[2].Substring(8) + " " + items[3] + " " + items[6]).ToArray();
        }

        [Fact]
        public void ReadingsAreHeldAndWrittenOnTheIntervalAndAlertsAtOnce()
        {
            Mark mark = new Mark();
            StockMonitor_CPUBusy stock = new StockMonitor_CPUBusy(m_WTC, doReading(0, 10));
            Assert.Equal(new[] { "100000 Status100_Good 10" }, doRows(mark));

            mark = new Mark();
            stock.StockAndWrite(doReading(100, 20));
            // Both readings fall inside 600 seconds of the constructor's write, so both are held.
            stock.StockAndWrite(doReading(200, 30));
            Assert.Empty(doRows(mark));

            // Good to bad: the held readings, then the bad one, at once.
            stock.StockAndWrite(doReading(300, 80));
            // 100 seconds is 10:01:40 and 200 is 10:03:20, hence 100140 and 100320.
            Assert.Equal(new[] { "100140 Status100_Good 20", "100320 Status100_Good 30", "100500 Status900_Bad 80" }, doRows(mark));
            Assert.Contains("WTCBase#3000 | CPU[0] | SwitchWrite", mark.Log());

            // While bad, the short interval applies; a held batch is good only when all its readings are.
            mark = new Mark();
            stock.StockAndWrite(doReading(330, 90));
            stock.StockAndWrite(doReading(370, 20));
            // The 370-second reading of 20 comes out Bad because it is written together with the
            // 90.
            Assert.Equal(new[] { "100530 Status900_Bad 90", "100610 Status900_Bad 20" }, doRows(mark));
            Assert.DoesNotContain("#3010", mark.Log());

            mark = new Mark();
            stock.StockAndWrite(doReading(400, 20));
            stock.StockAndWrite(doReading(440, 20));
            Assert.Equal(new[] { "100640 Status100_Good 20", "100720 Status100_Good 20" }, doRows(mark));
            Assert.Contains("WTCBase#3010 | CPU[0] | IntervalWrite1", mark.Log());

            // Good again: the normal interval.
            mark = new Mark();
            stock.StockAndWrite(doReading(500, 20));
            stock.StockAndWrite(doReading(1000, 20));
            Assert.Empty(doRows(mark));
            stock.StockAndWrite(doReading(1100, 20));
            // At 1000 nothing comes out; at 1100 the readings from 500, 1000 and 1100 are written
            // together.
            Assert.Equal(3, doRows(mark).Length);
        }

        [Fact]
        public void StartingBadLogsAtOnceAndABatchNeverSpansTwoHours()
        {
            Mark mark = new Mark();
            // 3560 seconds is 10:59:20, so this Bad reading lands just before the hour and is
            // logged with Construct at once.
            StockMonitor_CPUBusy stock = new StockMonitor_CPUBusy(m_WTC, doReading(3560, 80));
            Assert.Contains("WTCBase#3000 | CPU[0] | Construct", mark.Log());

            stock.StockAndWrite(doReading(3580, 80));
            stock.StockAndWrite(doReading(3610, 10));
            stock.StockAndWrite(doReading(3650, 10));
            stock.StockAndWrite(doReading(4200, 10));
            // The expected rows split at 11:00: the two Bad readings from 10:59 and the three Good
            // ones from 11:00:10 onward.
            Assert.Equal(new[] { "105920 Status900_Bad 80", "105940 Status900_Bad 80", "110010 Status100_Good 10", "110050 Status100_Good 10", "111000 Status100_Good 10" },
                doRows(mark));
        }
    }
}
