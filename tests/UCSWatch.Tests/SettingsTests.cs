/*
 * Exercises the INI-backed settings of the watch service. Covered are the task list and its
 * fallback to UCSWatchSRV.ini, single task rows, task install and removal, and the endpoint INI
 * files. So are process names, event-log raisings, released events and filters, and the debug
 * files. Tests write files into the shared INI folder through TestEnv. The constructor snapshots
 * that folder and Dispose undoes what the test wrote. Row builds fully quoted CSV lines, and
 * TaskRow, Raising and SRVWith build on it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using lorrevia.com.Bridge.Common;
using lorrevia.com.UCS.Watch;
using Xunit;

namespace UCSWatch.Tests
{
    /// <summary>
    /// The INI settings classes. The INI folder is put back as it was after each test.
    /// </summary>
    public class SettingsTests : IDisposable
    {
        /// <summary>
        /// The folder is taken from any path TestEnv.INIPath returns; "x" only serves to build that
        /// path.
        /// </summary>
        private static readonly string s_Folder = Path.GetDirectoryName(TestEnv.INIPath("x"));
        /// <summary>
        /// Maps each file name to its full text for every file present before the test.
        /// </summary>
        private readonly Dictionary<string, string> m_Saved;

        public SettingsTests()
        {
            Directory.CreateDirectory(s_Folder);
            // Creating the folder first lets GetFiles work on a fresh machine. xUnit builds a new
            // instance per test, so the snapshot is taken before each test.
            m_Saved = Directory.GetFiles(s_Folder).ToDictionary(Path.GetFileName, File.ReadAllText);
        }

        public void Dispose()
        {
            foreach (string path in Directory.GetFiles(s_Folder).Where(path => !m_Saved.ContainsKey(Path.GetFileName(path))))
            {
                File.Delete(path);
            }
            // Saved files that vanished or changed are rewritten line by line after dropping the
            // trailing newline. Files that still match are left untouched.
            foreach (KeyValuePair<string, string> pair in m_Saved.Where(pair => !File.Exists(TestEnv.INIPath(pair.Key)) || File.ReadAllText(TestEnv.INIPath(pair.Key)) != pair.Value))
            {
                TestEnv.WriteINI(pair.Key, pair.Value.TrimEnd('\n').Split('\n'));
            }
            // Task rows read the CPU interval without refreshing it.
            INICPUBusyWatch.Refresh();
        }

        private static string Row(params object[] inFields)
        {
            // Every field is quoted and inner quotes are doubled. So Row("a", 5) gives "a","5",
            // and a nested Row such as Row(0) becomes one quoted field.
            return string.Join(",", inFields.Select(field => "\"" + field.ToString().Replace("\"", "\"\"") + "\""));
        }

        private static string TaskRow(string inTaskCD, int inDLLType, int inIntervalSeconds)
        {
            // Fields: code, display name, "20", DLL type, interval, enabled flag, the nested
            // normal-code list, and last the maximum runtime, here twice the interval.
            return Row(inTaskCD, inTaskCD + " Name", "20", inDLLType, inIntervalSeconds, "True", Row(0), inIntervalSeconds * 2);
        }

        // Flags T/F: Information, Warning, Error, SuccessAudit, FailureAudit, LogAlways, Verbose, Critical, EventLogRaisingCheck, UseReleasedEvents.
        private static string Raising(string inLogName, string inFlags)
        {
            // The log name comes twice, then one True or False field per flag character. Shorter
            // flag strings give the short rows tested later.
            return Row(new object[] { inLogName, inLogName }.Concat(inFlags.Select(flag => flag == 'T' ? "True" : "False")).ToArray());
        }

        private static INIWatchSRV SRVWith(params string[] inTaskRows)
        {
            // Writes the tasks file with a [WatchTasks] section holding the given rows, possibly
            // none, then loads a fresh INIWatchSRV.
            TestEnv.WriteINI(INIWatchTasks.c_FileName, new[] { "[WatchTasks]" }.Concat(inTaskRows).ToArray());
            return new INIWatchSRV();
        }

        private static string[] Codes(INIWatchSRV inSRV)
        {
            return inSRV.INIWatchTasks.INIWatchTaskList.Select(task => task.TaskCD).ToArray();
        }

        private static string[] FileValues(string inFileName)
        {
            // Lines starting with ';' are dropped, so comparisons see only section names and
            // values.
            return File.ReadAllLines(TestEnv.INIPath(inFileName)).Where(line => !line.StartsWith(";")).ToArray();
        }

        [Fact]
        public void TaskList_FolderWithoutSettingsGivesDefaults()
        {
            // A new temp folder named by a GUID contains no INI files at all.
            string folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"))).FullName;
            try
            {
                INIWatchSRV srv = new INIWatchSRV(folder);

                // Defaults with no files: 60 seconds boot wait, 10 seconds quick wait and 15
                // seconds between service checks.
                Assert.Equal(new[] { 60, 10, 15 }, new[] { srv.ServiceStartWaitSeconds_Boot, srv.ServiceStartWaitSeconds_Quick, srv.ServiceWatchIntervalSeconds });
                Assert.True(srv.IgnoreWatchException);
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }

        [Fact]
        public void TaskList_FallsBackToWatchSRVTasksAndWritesTheTasksFile()
        {
            // Only the boot wait and the exception flag are set, so the quick wait keeps its
            // default of 10.
            TestEnv.WriteINI(INIWatchSRV.c_FileName, "[ServiceStartWaitSeconds_Boot]", "90", "[IgnoreWatchException]", "False",
                "[WatchTasks]", TaskRow("A", 10, 300), TaskRow("B", 20, 60));
            // With no tasks file, the list is read from [WatchTasks] in UCSWatchSRV.ini.
            TestEnv.DeleteINI(INIWatchTasks.c_FileName);

            INIWatchSRV srv = new INIWatchSRV();

            Assert.Equal(new[] { 90, 10 }, new[] { srv.ServiceStartWaitSeconds_Boot, srv.ServiceStartWaitSeconds_Quick });
            Assert.False(srv.IgnoreWatchException);
            Assert.Equal(new[] { "A", "B" }, Codes(srv));
            // Loading also writes those rows to the tasks file, row for row.
            Assert.Equal(new[] { "[WatchTasks]", TaskRow("A", 10, 300), TaskRow("B", 20, 60) }, FileValues(INIWatchTasks.c_FileName));

            // A tasks file with rows wins over UCSWatchSRV.ini; one without them falls back again.
            Assert.Equal(new[] { "C" }, Codes(SRVWith(TaskRow("C", 21, 60))));
            Assert.Equal(new[] { "A", "B" }, Codes(SRVWith()));
        }

        [Fact]
        public void WatchTask_RowsRoundTripThroughCSVString()
        {
            // A loaded INIWatchTasks is needed because each INIWatchTask is built against one.
            INIWatchTasks tasks = SRVWith(TaskRow("Own", 21, 60)).INIWatchTasks;
            // Normal codes 0 and 3 travel as one nested CSV field.
            string dll = Row("Dll", "Dll Name", "20", "21", "60", "True", Row(0, 3), "60");
            // A program row: "10" in the third field, an existing file path (the test assembly),
            // no normal codes and False. The bad-row test shows a missing path is rejected.
            string exe = Row("Exe", "Exe Name", "10", typeof(INIWatchSRV).Assembly.Location, "30", "False", "", "45");

            INIWatchTask task = new INIWatchTask(tasks, dll);
            INIWatchTask program = new INIWatchTask(tasks, exe);

            Assert.Equal(new List<int> { 0, 3 }, task.NormalCodeList);
            // CSVString gives back the exact input text, quoting included.
            Assert.Equal(dll, task.CSVString);
            Assert.Equal(exe, program.CSVString);
        }

        [Fact]
        public void WatchTask_MaximumRuntimeIsRaisedToOneAndAHalfTimesTheIntervalInUse()
        {
            INIWatchTasks tasks = SRVWith(TaskRow("Own", 21, 60)).INIWatchTasks;
            // Interval 120 in the CPU-busy INI replaces a CPU task row's own interval.
            TestEnv.WriteINI(INICPUBusyWatch.c_FileName, "[WatchIntervalSeconds]", "120");
            INICPUBusyWatch.Refresh();

            // Maximum runtime 14 with interval 15 is raised to 1.5 × 15 = 22.5, kept as 22.
            INIWatchTask ping = new INIWatchTask(tasks, Row("P", "P Name", "20", "10", "15", "True", Row(0), "14"));
            // Interval 5 becomes 120 from the INI, and maximum runtime 100 is raised to 1.5 × 120
            // = 180.
            INIWatchTask cpu = new INIWatchTask(tasks, Row("CPU", "CPU Name", "20", "40", "5", "True", Row(0), "100"));

            Assert.Equal(22, ping.MaximumRuntimeSeconds);
            Assert.Equal(120, cpu.IntervalSeconds);
            Assert.Equal(180, cpu.MaximumRuntimeSeconds);
        }

        [Fact]
        public void WatchTask_BadRowsThrowUserException()
        {
            INIWatchTasks tasks = SRVWith(TaskRow("Own", 21, 60)).INIWatchTasks;
            // Bad rows: one field short, a broken closing quote, an empty task code, a program
            // path that does not exist, and a non-numeric normal code.
            string[] rows =
            {
                Row("T", "T Name", "20", "10", "60", "True", Row(0)), TaskRow("T", 10, 60).TrimEnd('"'), TaskRow("", 10, 60),
                Row("T", "T Name", "10", "/no/such/folder/Check.exe", "60", "False", "", "-1"), Row("T", "T Name", "20", "10", "60", "True", Row("zero"), "-1")
            };

            foreach (string row in rows)
            {
                // xUnit's Assert.Throws requires exactly UserException, not a derived or other
                // type.
                Assert.Throws<UserException>(() => new INIWatchTask(tasks, row));
            }
        }

        [Fact]
        public void InstallTask_UpdatesByTaskCDAndSaveKeepsTheList()
        {
            INIWatchSRV srv = SRVWith(TaskRow("Svc", 20, 60));
            INIWatchTask added = TestEnv.Task("T1", 10, 300);

            srv.InstallTask(added);
            // Installing code T1 again updates the first object in place: it stays the same
            // instance and takes interval 120.
            srv.InstallTask(TestEnv.Task("T1", 11, 120));

            Assert.Equal(new[] { "Svc", "T1" }, Codes(srv));
            Assert.Same(added, srv.FoundINIWatchTask("T1"));
            // Lookup by code is case-sensitive, so t1 finds nothing.
            Assert.Null(srv.FoundINIWatchTask("t1"));
            Assert.Equal(120, added.IntervalSeconds);

            srv.UninstallTask("T1");
            // Removing a code that is not in the list does not throw.
            srv.UninstallTask("Unknown");
            Assert.Null(srv.FoundINIWatchTask("T1"));

            srv.InstallTask(TestEnv.Task("T2", 12, 90));
            srv.ServiceWatchIntervalSeconds = 20;
            // Save writes the task list and the changed interval so that a new INIWatchSRV reads
            // both back.
            srv.Save();
            INIWatchSRV reloaded = new INIWatchSRV();
            Assert.Equal(new[] { "Svc", "T2" }, Codes(reloaded));
            Assert.Equal(20, reloaded.ServiceWatchIntervalSeconds);

            // EnableProcessWatch turns true once WTCProcess.Install adds its task, and false again
            // after Uninstall.
            Assert.False(WTCProcess.EnableProcessWatch(srv));
            WTCProcess.Install(srv);
            Assert.True(WTCProcess.EnableProcessWatch(srv));
            Assert.Equal(INIWatchTask.WatchDLLTypeCode.UCSProcessWatch, srv.FoundINIWatchTask(WTCProcess.MyTaskCD).WatchDLLType);
            WTCProcess.Uninstall(srv);
            Assert.False(WTCProcess.EnableProcessWatch(srv));
        }

        /// <summary>
        /// Each case gives a watcher's download setter, its task code, its INI file name and a
        /// factory that opens that INI anew.
        /// </summary>
        public static IEnumerable<object[]> Downloads()
        {
            yield return new object[] { (Action<INIWatchSRV, bool>)WTCPing.SetConfigFromINIDownload, WTCPing.MyTaskCD, INIPingWatch.c_FileName, (Func<INIEndpointBase>)(() => new INIPingWatch()) };
            yield return new object[] { (Action<INIWatchSRV, bool>)WTCHttp.SetConfigFromINIDownload, WTCHttp.MyTaskCD, INIHttpWatch.c_FileName, (Func<INIEndpointBase>)(() => new INIHttpWatch()) };
            yield return new object[] { (Action<INIWatchSRV, bool>)WTCTCPPort.SetConfigFromINIDownload, WTCTCPPort.MyTaskCD, INITCPPortWatch.c_FileName, (Func<INIEndpointBase>)(() => new INITCPPortWatch()) };
        }

        [Theory]
        [MemberData(nameof(Downloads))]
        public void SetConfigFromINIDownload_AddsTaskOnceWithDisabledINIAndRemovesIt(Action<INIWatchSRV, bool> setConfig, string taskCD, string fileName, Func<INIEndpointBase> open)
        {
            INIWatchSRV srv = SRVWith(TaskRow("Svc", 20, 60));
            // With no INI file, the first call has to create it.
            TestEnv.DeleteINI(fileName);

            // Passing true adds the task, whose WatchDLLType name equals the task code. It also
            // writes an INI that holds only [Enable] False.
            setConfig(srv, true);
            INIWatchTask task = srv.FoundINIWatchTask(taskCD);
            Assert.Equal(taskCD, task.WatchDLLType.ToString());
            Assert.Equal(new[] { "[Enable]", "False" }, FileValues(fileName));

            TestEnv.WriteINI(fileName, "[Enable]", "True");
            // The interval is changed so the next call can show it keeps the existing task rather
            // than replacing it.
            task.IntervalSeconds = 77;
            // Once the file says Enable True, a second call leaves it enabled and the task keeps
            // interval 77.
            setConfig(srv, true);
            Assert.True(open().Enable);
            Assert.Equal(77, srv.FoundINIWatchTask(taskCD).IntervalSeconds);

            // Passing false removes the task again, leaving only Svc.
            setConfig(srv, false);
            Assert.Equal(new[] { "Svc" }, Codes(srv));
        }

        [Fact]
        public void PingWatch_DefaultsSavesChangedKeysOnlyAndRefreshes()
        {
            // With no file, the constructor applies defaults and creates the file.
            TestEnv.DeleteINI(INIPingWatch.c_FileName);
            INIPingWatch ping = new INIPingWatch();

            // Defaults: 32 byte buffer, TTL 255, 10 per thread and a 1000 ms timeout, with
            // Fragment on.
            Assert.Equal(new[] { 32, 255, 10, 1000 }, new[] { ping.BufferSizeBytes, ping.TTL, ping.MaxInstanceCountPerThread, ping.TimeoutMilliSeconds });
            Assert.True(ping.Fragment);
            Assert.True(File.Exists(TestEnv.INIPath(INIPingWatch.c_FileName)));

            ping.TTL = 64;
            // BufferSizeBytes is set to its default value, so it is not saved; only TTL reaches
            // the file.
            ping.BufferSizeBytes = 32;
            ping.Save();
            Assert.Equal(new[] { "[TTL]", "64" }, FileValues(INIPingWatch.c_FileName));
            Assert.Equal(64, new INIPingWatch().TTL);
            // Right after Save, Refresh reports no change.
            Assert.False(ping.Refresh());

            TestEnv.WriteINI(INIPingWatch.c_FileName, "[TTL]", "128", "[Fragment]", "0");
            // An outside rewrite makes Refresh return true and reload, and Fragment 0 reads as
            // false.
            Assert.True(ping.Refresh());
            Assert.Equal(128, ping.TTL);
            Assert.False(ping.Fragment);
        }

        [Fact]
        public void ProcessWatch_LoadsRowsSavesChangedIntervalOnlyAndRefreshes()
        {
            // The third field of a process row holds the display name as base64 of its UTF-8
            // bytes.
            Func<string, string> base64 = text => Convert.ToBase64String(Encoding.UTF8.GetBytes(text));
            string full = Row("httpd", "False", base64("Web, \"main\""), "True", "-k start", "False");
            // A bare process name and a full six-field row sit in the same section.
            TestEnv.WriteINI(INIProcessWatch.c_FileName, "[ProcessNames]", "notepad.exe", full);
            INIProcessWatch.Refresh();

            Func<INIProcessName, string> show = name => string.Join("|", name.ProcessName, name.Enable, name.DisplayProcessName,
                name.UseCommandLineRegularExpression, name.CommandLineRegularExpression, name.CommandLineIgnoreCase);
            // A bare name defaults to enabled, shown as itself, with no regex and case ignored.
            Assert.Equal(new[] { "notepad.exe|True|notepad.exe|False||True", "httpd|False|Web, \"main\"|True|-k start|False" },
                INIProcessWatch.INIProcessNames.Select(show));
            // 1800 while the file has no interval key.
            Assert.Equal(1800, INIProcessWatch.ProcessMonitorIntervalSeconds);

            // Save writes every row in the full six-field form, the bare name included, but no
            // interval line while it keeps its default.
            INIProcessWatch.Save();
            string[] rows = { "[ProcessNames]", Row("notepad.exe", "True", base64("notepad.exe"), "False", "", "True"), full };
            Assert.Equal(rows, FileValues(INIProcessWatch.c_FileName));
            INIProcessWatch.ProcessMonitorIntervalSeconds = 600;
            INIProcessWatch.Save();
            // After the interval changes to 600, Save adds that key.
            Assert.Equal(rows.Concat(new[] { "[ProcessMonitorIntervalSeconds]", "600" }), FileValues(INIProcessWatch.c_FileName));

            // Row("sshd") is one quoted field and parses like a bare name.
            TestEnv.WriteINI(INIProcessWatch.c_FileName, "[ProcessNames]", Row("sshd"), "[ProcessMonitorIntervalSeconds]", "300");
            INIProcessWatch.Refresh();
            Assert.Equal(new[] { "sshd" }, INIProcessWatch.INIProcessNames.Select(name => name.ProcessName));
            Assert.Equal(300, INIProcessWatch.ProcessMonitorIntervalSeconds);

            // Rejected: an empty row, an empty name, a non-boolean enable flag, a four-field row
            // and a seven-field row.
            foreach (string bad in new[] { "", Row("", "True"), Row("sshd", "maybe"), Row("sshd", "True", "", ""), Row("a", "True", "", "False", "", "True", "x") })
            {
                Assert.Throws<UserException>(() => new INIProcessName(bad));
            }
        }

        [Fact]
        public void EventLog_FirstStartCopiesFromWatchSRVAndSaves()
        {
            // System log with Error, Critical and EventLogRaisingCheck on.
            string raising = Raising("System", "FFTFFFFTTF");
            TestEnv.WriteINI(INIWatchSRV.c_FileName, "[EnableEventLogWatch]", "False", "[SelectEventLog_TargetComputerName]", "HOST1",
                "[WatchEventShrinkMessageMilliSeconds]", "7000", "[WatchEventRaisings]", raising);
            SRVWith(TaskRow("Svc", 20, 60));
            // With no event-log INI, the first start copies these keys from UCSWatchSRV.ini.
            TestEnv.DeleteINI(INIWatchSRV_EventLog.c_FileName);

            // The static constructor runs once a domain, so the first start is made in a new one.
            AppDomain domain = AppDomain.CreateDomain("SettingsTests", null, new AppDomainSetup { ApplicationBase = TestEnv.Root });
            try
            {
                // Building EventLogToucher inside the new domain reads one setting there. That
                // runs the static constructor, which writes the event-log INI.
                domain.CreateInstanceFrom(typeof(EventLogToucher).Assembly.Location, typeof(EventLogToucher).FullName);
            }
            finally
            {
                // Unloading discards that domain's static state; only the file it wrote remains.
                AppDomain.Unload(domain);
            }
            // This domain's settings are reloaded from the file the other domain created.
            INIWatchSRV_EventLog.Reload();

            Assert.False(INIWatchSRV_EventLog.EnableEventLogWatch);
            Assert.Equal("HOST1", INIWatchSRV_EventLog.SelectEventLog_TargetComputerName);
            Assert.Equal(7000, INIWatchSRV_EventLog.WatchEventShrinkMessageMilliSeconds);
            Assert.Equal(new[] { raising }, INIWatchSRV_EventLog.WatchEventRaisings);
        }

        /// <summary>
        /// Built only inside the second AppDomain; as a MarshalByRefObject it stays there, and only
        /// a proxy could cross back.
        /// </summary>
        public class EventLogToucher : MarshalByRefObject
        {
            public EventLogToucher()
            {
                // Reading the property forces the static constructor to run; KeepAlive just gives
                // the value a use.
                GC.KeepAlive(INIWatchSRV_EventLog.EnableEventLogWatch);
            }
        }

        [Fact]
        public void EventLog_DefaultRaisingsAreApplicationAndSystemAndUnknownLogsAreDropped()
        {
            // A file without [WatchEventRaisings] yields default raisings for Application and
            // System.
            TestEnv.WriteINI(INIWatchSRV_EventLog.c_FileName, "[EnableEventLogWatch]", "True");
            INIWatchSRV_EventLog.Reload();

            INIWatchEventRaising[] raisings = INIWatchSRV_EventLog.INIWatchEventRaisings;
            Assert.Equal(new[] { "Application", "System" }, raisings.Select(item => item.LogName));
            // Defaults turn Error and Critical on and leave Warning and Information off.
            Assert.All(raisings, item => Assert.True(item.ErrorRaising && item.CriticalRaising && !item.WarningRaising && !item.InformationRaising));

            string application = Raising("Application", "TFTFFFFTTF");
            // Setting the raw rows parses them again; the row for the unknown log Foo is dropped.
            INIWatchSRV_EventLog.WatchEventRaisings = new[] { application, application.Replace("Application", "Foo") };
            Assert.Equal(new[] { application }, INIWatchSRV_EventLog.INIWatchEventRaisings.Select(item => item.CSVString));
        }

        [Fact]
        public void EventRaising_ShortRowsGetDefaultsForMissingFields()
        {
            // Reads the last five flags, which short rows can omit.
            Func<string, bool[]> flags = row =>
            {
                INIWatchEventRaising item = new INIWatchEventRaising(row);
                return new[] { item.LogAlwaysRaising, item.VerboseRaising, item.CriticalRaising, item.EventLogRaisingCheck, item.UseReleasedEvents };
            };
            // Nine fields (the log name twice plus seven flags) and ten fields (eight flags).
            string nine = Raising("Application", "TFFFFFF");
            string ten = Raising("System", "TFFFFFFT");

            // A nine-field row yields LogAlways and Verbose true, Critical false and the check
            // true. Its CSVString below shows the full ten-flag form.
            Assert.Equal(new[] { true, true, false, true, false }, flags(nine));
            // A ten-field row sets Critical. LogAlways and Verbose then read false, and the check
            // still defaults to true.
            Assert.Equal(new[] { false, false, true, true, false }, flags(ten));
            // Eleven fields set the check itself, with UseReleasedEvents defaulting to false;
            // twelve fields set every flag.
            Assert.Equal(new[] { false, false, true, false, false }, flags(Raising("System", "TFFFFFFTF")));
            Assert.Equal(new[] { false, false, true, false, true }, flags(Raising("Setup", "TFFFFFFTTT")));
            Assert.Equal(Raising("Application", "TFFFFTTFTF"), new INIWatchEventRaising(nine).CSVString);
            // An empty log name or flag text other than True or False is rejected.
            Assert.Throws<UserException>(() => new INIWatchEventRaising(nine.Replace("\"Application\"", "\"\"")));
            Assert.Throws<UserException>(() => new INIWatchEventRaising(ten.Replace("\"True\"", "\"Yes\"")));
        }

        [Fact]
        public void EventLog_ReleasedEventsAreKeptPerLogSorted()
        {
            // A Security row is in the file before the test.
            string security = Row("Security", "S", 1);
            TestEnv.WriteINI(INIWatchSRV_EventLog.c_FileName, "[ReleasedEvents]", security);
            INIWatchSRV_EventLog.Reload();

            Func<string, string, int, INIReleasedEvent> released = (log, source, id) => new INIReleasedEvent(log, source, id);
            // Application events are given unsorted, with source names that differ only in case.
            INIWatchSRV_EventLog.SetReleasedEvents("Application", new[] { released("Application", "SrcB", 5), released("Application", "srcA", 10), released("Application", "SrcA", 2) });
            INIWatchSRV_EventLog.SetReleasedEvents("System", new[] { released("System", "Disk", 7) });

            // Rows are grouped by log in the order Application, Security, System. Application rows
            // come sorted by source ignoring case, then by ID: SrcA 2, srcA 10, SrcB 5.
            Assert.Equal(new[] { Row("Application", "SrcA", 2), Row("Application", "srcA", 10), Row("Application", "SrcB", 5), security, Row("System", "Disk", 7) },
                INIWatchSRV_EventLog.ReleasedEvents);
            // Lookup by log name ignores case.
            Assert.Equal(new[] { 2, 10, 5 }, INIWatchSRV_EventLog.GetReleasedEvents("APPLICATION").Select(item => item.EventID));
            INIWatchEventRaising raising = new INIWatchEventRaising(Raising("Application", "TFTFFFFTTT"));
            // Matches source ignoring case together with the ID, and only among this raising's
            // Application events, so System's Disk 7 does not match.
            Assert.True(raising.CheckReleaseEvent("srca", 10));
            Assert.False(raising.CheckReleaseEvent("Disk", 7));

            // Clearing ignores case and leaves other logs alone; the save and reload show it
            // persists.
            INIWatchSRV_EventLog.ClearReleasedEvents("application");
            INIWatchSRV_EventLog.Save();
            INIWatchSRV_EventLog.Reload();
            Assert.Equal(new[] { security, Row("System", "Disk", 7) }, INIWatchSRV_EventLog.ReleasedEvents);
        }

        [Fact]
        public void EventLogFilter_RowsOfFourToSixFieldsAndMatch()
        {
            // A first filter file is loaded and then replaced, so the second Refresh must drop the
            // Security row.
            TestEnv.WriteINI(INIEventLogFilter.c_FileName, "[EventLogFilters]", Row("Security", "", -1, ""));
            INIEventLogFilter.Refresh();
            // Fields: log, source, event ID (-1 for any) and message regex, plus optional fifth
            // and sixth fields. A fifth field of False makes the message match case-sensitive.
            TestEnv.WriteINI(INIEventLogFilter.c_FileName, "[EventLogFilters]", Row("Application", "", -1, "^fail"),
                Row("System", "Disk", 7, @"^bad\s+block", "False"), Row("System", "", -1, "", "", "False"));
            INIEventLogFilter.Refresh();
            INIEventLogFilter[] filters = INIEventLogFilter.INIEventLogFilters;

            // The log name matches ignoring case, and ^fail matches FAILED, so by default message
            // case is ignored.
            Assert.True(filters[0].Match("application", "Any", 123, "FAILED to start"));
            Assert.False(filters[0].Match("System", "Any", 123, "failed"));
            // \s+ allows the double space, and log and source compare ignoring case.
            Assert.True(filters[1].Match("SYSTEM", "disk", 7, "bad  block 12"));
            // Event ID 8 fails the ID 7 row, and source Other fails its Disk source.
            Assert.False(filters[1].Match("System", "Disk", 8, "bad block"));
            Assert.False(filters[1].Match("System", "Other", 7, "bad block"));
            // This row's fifth field is False, so BAD does not match bad.
            Assert.False(filters[1].Match("System", "Disk", 7, "BAD block"));
            // With the fifth field empty, case ignoring defaults to true; with its sixth field
            // False, this filter matches nothing below.
            Assert.True(filters[2].MessageCaseIgnore);
            Assert.False(filters[2].Match("System", "Any", 1, "text"));

            // Rejected: three fields, seven fields, an unquoted row, an empty log name and a
            // non-numeric ID.
            foreach (string bad in new[] { Row("System", "", -1), Row("System", "", -1, "", "True", "True", "x"), "System,,-1,", Row("", "", -1, ""), Row("System", "", "x", "") })
            {
                Assert.Throws<UserException>(() => new INIEventLogFilter(bad));
            }
        }

        [Fact]
        public void WatchSRVDebug_RefreshesAfterAFileChangeAndSavesChangedKeysOnly()
        {
            // A value of 1 reads as true for EnableEventLogFilterLog.
            TestEnv.WriteINI(INIWatchSRV_Debug.c_FileName, "[RefreshIntervalSeconds]", "45", "[EnableEventLogFilterLog]", "1");
            INIWatchSRV_Debug debug = new INIWatchSRV_Debug();

            Assert.Equal(45, debug.RefreshIntervalSeconds);
            Assert.True(debug.EnableEventLogFilterLog);
            // Nothing changed since loading, so Refresh returns false.
            Assert.False(debug.Refresh());

            debug.RefreshIntervalSeconds = 50;
            debug.Save();
            // The saved file keeps both keys, with RefreshIntervalSeconds now 50.
            Assert.Equal(new[] { "[RefreshIntervalSeconds]", "50", "[EnableEventLogFilterLog]", "1" }, FileValues(INIWatchSRV_Debug.c_FileName));

            TestEnv.WriteINI(INIWatchSRV_Debug.c_FileName, "[RefreshIntervalSeconds]", "600");
            // The outside rewrite is seen; the missing filter-log key turns back to false.
            Assert.True(debug.Refresh());
            Assert.Equal(600, debug.RefreshIntervalSeconds);
            Assert.False(debug.EnableEventLogFilterLog);
            Assert.False(debug.InRefreshTime);
        }

        [Fact]
        public void WatchDebug_GetNextValueCyclesBackToTheFirst()
        {
            // PM:CPU holds three values, and PM:Empty has none.
            TestEnv.WriteINI("UCSWatchDebug.ini", "[DebugEnable]", "True", "[PM:CPU]", "10", "20", "30", "[PM:Empty]");
            INIWatchDebug debug = new INIWatchDebug("PM:CPU");

            Assert.True(debug.KeyEnable);
            // GetNextValue walks the values and wraps around, so five calls give 10, 20, 30, 10,
            // 20.
            Assert.Equal(new[] { "10", "20", "30", "10", "20" }, Enumerable.Range(0, 5).Select(index => debug.GetNextValue()));
            // A key with no values is not enabled.
            Assert.False(new INIWatchDebug("PM:Empty").KeyEnable);

            TestEnv.WriteINI("UCSWatchDebug.ini", "[DebugEnable]", "False", "[PM:CPU]", "10");
            // With DebugEnable False, a key is disabled even though it has a value.
            Assert.False(new INIWatchDebug("PM:CPU").KeyEnable);
        }
    }
}
