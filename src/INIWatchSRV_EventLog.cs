/*
 * Keeps the event-log watch settings of an INI file in static fields, which the static constructor
 * loads once and Reload reloads. Each setter sets a per-key changed flag only when the new value
 * differs, and Save writes just the flagged keys before clearing every flag. Two parsed caches sit
 * on top of raw string arrays. INIWatchEventRaisings is built from WatchEventRaisings, with
 * Application and System defaults when the array is empty, and INIReleasedEvents is built from
 * ReleasedEvents. A cache is dropped whenever its source array changes; for the raisings, changing
 * EnforceOldEventLogWatch drops it too. On a first start with no file, values are copied from a
 * new INIWatchSRV and saved.
 */
using System;
using System.Collections.Generic;
using Microsoft.VisualBasic;

using lorrevia.com.Bridge.Common;
using lorrevia.com.UCS.Common;

namespace lorrevia.com.UCS.Watch
{
    #region INIWatchSRV_EventLog
    public class INIWatchSRV_EventLog
    {
        public const string c_FileName = "UCSWatchSRV_EventLog.ini";

        #region static
        private static Bridge.Common.INIFile s_INIFile;
        /// <summary>
        /// Reload replaces this object, so a reference taken earlier keeps pointing at the previous
        /// INIFile instance.
        /// </summary>
        public static Bridge.Common.INIFile INIFile
        {
            get { return INIWatchSRV_EventLog.s_INIFile; }
        }
        private const string c_EnableEventLogWatch = "EnableEventLogWatch";
        private static bool s_EnableEventLogWatch;
        private static bool s_UpdatedEnableEventLogWatch;
        /// <summary>
        /// This and the other scalar settings use the same pattern: store the value, set the
        /// changed flag only on a real change, and let Save persist only flagged keys.
        /// </summary>
        public static bool EnableEventLogWatch
        {
            get { return INIWatchSRV_EventLog.s_EnableEventLogWatch; }
            set
            {
                if (INIWatchSRV_EventLog.s_EnableEventLogWatch != value)
                {
                    INIWatchSRV_EventLog.s_EnableEventLogWatch = value;
                    INIWatchSRV_EventLog.s_UpdatedEnableEventLogWatch = true;
                }
            }
        }
        private const string c_EventLogRaisingCheckWriteIntervalSeconds = "EventLogRaisingCheckWriteIntervalSeconds";
        private static int s_EventLogRaisingCheckWriteIntervalSeconds;
        private static bool s_UpdatedEventLogRaisingCheckWriteIntervalSeconds;
        public static int EventLogRaisingCheckWriteIntervalSeconds
        {
            get { return INIWatchSRV_EventLog.s_EventLogRaisingCheckWriteIntervalSeconds; }
            set
            {
                if (INIWatchSRV_EventLog.s_EventLogRaisingCheckWriteIntervalSeconds != value)
                {
                    INIWatchSRV_EventLog.s_EventLogRaisingCheckWriteIntervalSeconds = value;
                    INIWatchSRV_EventLog.s_UpdatedEventLogRaisingCheckWriteIntervalSeconds = true;
                }
            }
        }
        private const string c_EventLogRaisingCheckErrorSeconds = "EventLogRaisingCheckErrorSeconds";
        private static int s_EventLogRaisingCheckErrorSeconds;
        private static bool s_UpdatedEventLogRaisingCheckErrorSeconds;
        public static int EventLogRaisingCheckErrorSeconds
        {
            get { return INIWatchSRV_EventLog.s_EventLogRaisingCheckErrorSeconds; }
            set
            {
                if (INIWatchSRV_EventLog.s_EventLogRaisingCheckErrorSeconds != value)
                {
                    INIWatchSRV_EventLog.s_EventLogRaisingCheckErrorSeconds = value;
                    INIWatchSRV_EventLog.s_UpdatedEventLogRaisingCheckErrorSeconds = true;
                }
            }
        }
        private const string c_SelectEventLog_MyComputer = "SelectEventLog_MyComputer";
        private static bool s_SelectEventLog_MyComputer;
        private static bool s_UpdatedSelectEventLog_MyComputer;
        public static bool SelectEventLog_MyComputer
        {
            get { return INIWatchSRV_EventLog.s_SelectEventLog_MyComputer; }
            set
            {
                if (INIWatchSRV_EventLog.s_SelectEventLog_MyComputer != value)
                {
                    INIWatchSRV_EventLog.s_SelectEventLog_MyComputer = value;
                    INIWatchSRV_EventLog.s_UpdatedSelectEventLog_MyComputer = true;
                }
            }
        }
        private const string c_SelectEventLog_TargetComputerName = "SelectEventLog_TargetComputerName";
        private static string s_SelectEventLog_TargetComputerName;
        private static bool s_UpdatedSelectEventLog_TargetComputerName;
        public static string SelectEventLog_TargetComputerName
        {
            get { return INIWatchSRV_EventLog.s_SelectEventLog_TargetComputerName; }
            set
            {
                if (INIWatchSRV_EventLog.s_SelectEventLog_TargetComputerName != value)
                {
                    INIWatchSRV_EventLog.s_SelectEventLog_TargetComputerName = value;
                    INIWatchSRV_EventLog.s_UpdatedSelectEventLog_TargetComputerName = true;
                }
            }
        }
        private const string c_EnforceOldEventLogWatch = "EnforceOldEventLogWatch";
        private static bool s_EnforceOldEventLogWatch;
        private static bool s_UpdatedEnforceOldEventLogWatch;
        public static bool EnforceOldEventLogWatch
        {
            get { return INIWatchSRV_EventLog.s_EnforceOldEventLogWatch; }
            set
            {
                if (INIWatchSRV_EventLog.s_EnforceOldEventLogWatch != value)
                {
                    INIWatchSRV_EventLog.s_EnforceOldEventLogWatch = value;
                    INIWatchSRV_EventLog.s_UpdatedEnforceOldEventLogWatch = true;
                    // The default raisings depend on the API mode, so the parsed cache is dropped.
                    s_INIWatchEventRaisings = null;
                }
            }
        }
        /// <summary>
        /// The result is true only when EventLogData reports the Modernized API type and
        /// EnforceOldEventLogWatch is off. Modernized with the flag on gives false, and any other
        /// API type gives false whatever the flag is.
        /// </summary>
        public static bool UseNewEventLogAPI
        {
            get
            {
                if (EventLogData.APIType == EventLogData.APITypeCode.Modernized)
                {
                    if (s_EnforceOldEventLogWatch == true)
                    {
                        return false;
                    }
                    return true;
                }
                else
                {
                    return false;
                }
            }
        }
        private const string c_RestartWatchService = "RestartWatchService";
        private static bool s_UpdatedRestartWatchService;
        private static bool s_RestartWatchService;
        /// <summary>
        /// CopyFromINIWatchSRV does not copy this value, so on a first start it keeps the value
        /// loaded by doLoad.
        /// </summary>
        public static bool RestartWatchService
        {
            get { return INIWatchSRV_EventLog.s_RestartWatchService; }
            set
            {
                if (INIWatchSRV_EventLog.s_RestartWatchService != value)
                {
                    INIWatchSRV_EventLog.s_RestartWatchService = value;
                    INIWatchSRV_EventLog.s_UpdatedRestartWatchService = true;
                }
            }
        }

        #region WatchEventRaisings
        private const string c_WatchEventRaisings = "WatchEventRaisings";
        private static bool s_UpdatedWatchEventRaisings;
        private static string[] s_WatchEventRaisings;
        /// <summary>
        /// The getter hands out the stored array itself. Changing its elements in place therefore
        /// sets no changed flag and leaves the parsed cache stale. To change the rows, assign a new
        /// array.
        /// </summary>
        public static string[] WatchEventRaisings
        {
            get { return INIWatchSRV_EventLog.s_WatchEventRaisings; }
            set
            {
                if (CheckMethod.CompareStrings(INIWatchSRV_EventLog.s_WatchEventRaisings, value) != true)
                {
                    INIWatchSRV_EventLog.s_WatchEventRaisings = value;
                    INIWatchSRV_EventLog.s_UpdatedWatchEventRaisings = true;
                    s_INIWatchEventRaisings = null;
                }
            }
        }
        /// <summary>
        /// The getter parses once and keeps the result until a setter, doLoad or
        /// CopyFromINIWatchSRV sets the cache to null. The setter turns each item into its
        /// CSVString and assigns the strings through WatchEventRaisings, so change detection and
        /// cache clearing still apply. The next read rebuilds fresh objects from those strings
        /// instead of returning the ones passed in. Passing a null array makes the foreach throw.
        /// </summary>
        public static INIWatchEventRaising[] INIWatchEventRaisings
        {
            get
            {
                if (s_INIWatchEventRaisings == null)
                {
                    s_INIWatchEventRaisings = doLoadINIWatchEventRaisings(s_WatchEventRaisings);
                }
                return s_INIWatchEventRaisings;
            }
            set
            {
                List<string> vList = new List<string>();
                foreach (INIWatchEventRaising vINIWatchEventRaising in value)
                {
                    vList.Add(vINIWatchEventRaising.CSVString);
                }
                WatchEventRaisings = vList.ToArray();
            }
        }
        private static INIWatchEventRaising[] s_INIWatchEventRaisings;
        /// <summary>
        /// The member list is chosen by UseNewEventLogAPI. An empty input gives one default entry
        /// for each member that is the Application or System log. Otherwise each stored row is
        /// parsed and kept only when FindLogNameInEventLogMembers finds its log name; that lookup
        /// does not use the list chosen here. For example, two stored rows, one naming a log that
        /// lookup does not find, produce a one-element array.
        /// </summary>
        private static INIWatchEventRaising[] doLoadINIWatchEventRaisings(string[] inINIWatchEventRaisings)
        {
            List<INIWatchEventRaising> vList = new List<INIWatchEventRaising>();

            EventLogMember[] vEventLogMembers;
            if (UseNewEventLogAPI == true)
            {
                vEventLogMembers = EventLogMember.EventLogMembers;
            }
            else
            {
                vEventLogMembers = EventLogMember.EventLogMembers_OldAPI;
            }

            // The defaults exist only in the parsed cache. WatchEventRaisings stays empty, so Save
            // persists them only if a caller assigns them back through INIWatchEventRaisings.
            if (inINIWatchEventRaisings.Length == 0)
            {
                #region No data
                foreach (var vEventLogMember in vEventLogMembers)
                {
                    if (EventLogMember.CheckApplicationEventLog(vEventLogMember.LogName) == true)
                    {
                        //  For "Application"  Error and Critical are true.
                        var vINIWatchEventRaising = new INIWatchEventRaising();
                        vINIWatchEventRaising.LogName = vEventLogMember.LogName;
                        vINIWatchEventRaising.LogDisplayName = vEventLogMember.LogDisplayName;
                        vINIWatchEventRaising.ErrorRaising = true;
                        vINIWatchEventRaising.CriticalRaising = true;
                        vList.Add(vINIWatchEventRaising);
                    }
                    else if (EventLogMember.CheckSystemEventLog(vEventLogMember.LogName) == true)
                    {
                        //  For "System"  Error and Critical are true.
                        var vINIWatchEventRaising = new INIWatchEventRaising();
                        vINIWatchEventRaising.LogName = vEventLogMember.LogName;
                        vINIWatchEventRaising.LogDisplayName = vEventLogMember.LogDisplayName;
                        vINIWatchEventRaising.ErrorRaising = true;
                        vINIWatchEventRaising.CriticalRaising = true;
                        vList.Add(vINIWatchEventRaising);
                    }
                }
                #endregion No data
            }
            else
            {
                // Rows dropped here remain in the raw WatchEventRaisings array and in the file
                // until the list is assigned again.
                foreach (var vWatchEventRaising in inINIWatchEventRaisings)
                {
                    var vINIWatchEventRaising = new INIWatchEventRaising(vWatchEventRaising);
                    if (EventLogMember.FindLogNameInEventLogMembers(vINIWatchEventRaising.LogName) == true)
                   // Delete if it is an unsupported log.
                    {
                        vList.Add(vINIWatchEventRaising);
                    }
                }
            }

            return vList.ToArray();
        }
        #endregion WatchEventRaisings

        #region WatchEventShrinkMessageMilliSeconds
        private const string c_WatchEventShrinkMessageMilliSeconds = "WatchEventShrinkMessageMilliSeconds";
        private static int s_WatchEventShrinkMessageMilliSeconds;
        private static bool s_UpdatedWatchEventShrinkMessageMilliSeconds;
        public static int WatchEventShrinkMessageMilliSeconds
        {
            get { return INIWatchSRV_EventLog.s_WatchEventShrinkMessageMilliSeconds; }
            set
            {
                if (INIWatchSRV_EventLog.s_WatchEventShrinkMessageMilliSeconds != value)
                {
                    INIWatchSRV_EventLog.s_WatchEventShrinkMessageMilliSeconds = value;
                    INIWatchSRV_EventLog.s_UpdatedWatchEventShrinkMessageMilliSeconds = true;
                }
            }
        }
        #endregion WatchEventShrinkMessageMilliSeconds

        #region ReleasedEvents
        private const string c_ReleasedEvents = "ReleasedEvents";
        private static bool s_UpdatedReleasedEvents;
        private static string[] s_ReleasedEvents;
        private static INIReleasedEvent[] s_INIReleasedEvents;
        public static string[] ReleasedEvents
        {
            get { return INIWatchSRV_EventLog.s_ReleasedEvents; }
            set
            {
                if (CheckMethod.CompareStrings(INIWatchSRV_EventLog.s_ReleasedEvents, value) != true)
                {
                    INIWatchSRV_EventLog.s_ReleasedEvents = value;
                    INIWatchSRV_EventLog.s_UpdatedReleasedEvents = true;
                    s_INIReleasedEvents = null;
                }
            }
        }
        /// <summary>
        /// Builds one INIReleasedEvent per stored row, in the same order, and caches the array
        /// until ReleasedEvents changes or doLoad runs.
        /// </summary>
        public static INIReleasedEvent[] INIReleasedEvents
        {
            get
            {
                if (s_INIReleasedEvents == null)
                {
                    var vReleasedEvents = new INIReleasedEvent[s_ReleasedEvents.Length];
                    for(int i=0;i < vReleasedEvents.Length;i++)
                    {
                        vReleasedEvents[i] = new INIReleasedEvent(s_ReleasedEvents[i]);
                    }
                    s_INIReleasedEvents = vReleasedEvents;
                }
                return s_INIReleasedEvents;
            }
        }
        /// <summary>
        /// The log name is matched without regard to case, so "application" picks up rows stored
        /// under "Application". A log with no rows yields an empty array.
        /// </summary>
        public static INIReleasedEvent[] GetReleasedEvents(string inLogName)
        {
            List<INIReleasedEvent> vList = new List<INIReleasedEvent>();
            foreach (var vItem in INIReleasedEvents)
            {
                if (string.Compare(vItem.LogName, inLogName, true) == 0)
                {
                    vList.Add(vItem);
                }
            }
            return vList.ToArray();
        }
        /// <summary>
        /// Replaces every row of one log and leaves the rows of other logs alone. Rows for other
        /// logs are kept, the given rows are appended, and the whole list is sorted with
        /// INIReleasedEvent.Compare and encoded again. Assigning through ReleasedEvents sets the
        /// changed flag and clears the cache. For example, rows for A, B and A, followed by
        /// SetReleasedEvents("a", [x]), leave B's row and x in sorted order.
        /// </summary>
        public static void SetReleasedEvents(string inLogName, INIReleasedEvent[] inINIReleasedEvents)
        {
            List<INIReleasedEvent> vList = new List<INIReleasedEvent>();
            foreach (var vItem in INIReleasedEvents)
            {
                if (string.Compare(vItem.LogName, inLogName, true) != 0)
                {
                    vList.Add(vItem);
                }
            }
            vList.AddRange(inINIReleasedEvents);
            vList.Sort(INIReleasedEvent.Compare);
            string[] vRows = new string[vList.Count];
            for (int i = 0; i < vRows.Length; i++)
            {
                vRows[i] = vList[i].EncodeString;
            }
            ReleasedEvents = vRows;
        }
        /// <summary>
        /// Passing an empty array removes every row whose log name matches, ignoring case.
        /// </summary>
        public static void ClearReleasedEvents(string inLogName)
        {
            SetReleasedEvents(inLogName, new INIReleasedEvent[] { });
        }
        #endregion ReleasedEvents

        #region Load and Save

        /// <summary>
        /// Runs once, before the first use of any static member. Values are loaded first, and an
        /// existing file ends setup there. Otherwise the defaults are copied through the setters,
        /// which flag only values that differ from what doLoad already applied. Save then writes
        /// just those flagged keys and creates the file.
        /// </summary>
        static INIWatchSRV_EventLog()
        {
            s_INIFile = new INIFile(INISystem.INIFileFolderPath, c_FileName, false, false);
            doLoad();
            if ( s_INIFile.INIAttribute.Exists == true)
            {
                return;
            }

            //  First start -> Initial data is reflected in the shared file.
            CopyFromINIWatchSRV(new INIWatchSRV());
            Save();
        }
        /// <summary>
        /// Six settings are copied here, and the two interval values, ReleasedEvents and
        /// RestartWatchService are not. The raisings cache is cleared explicitly because the copied
        /// array may compare equal to the current one, and then the setter would not clear it.
        /// </summary>
        public static void CopyFromINIWatchSRV(INIWatchSRV inINIWatchSRV)
        {
            EnableEventLogWatch = inINIWatchSRV.EnableEventLogWatch;
            SelectEventLog_MyComputer = inINIWatchSRV.SelectEventLog_MyComputer;
            SelectEventLog_TargetComputerName = inINIWatchSRV.SelectEventLog_TargetComputerName;
            EnforceOldEventLogWatch = inINIWatchSRV.EnforceOldEventLogWatch;
            WatchEventRaisings = inINIWatchSRV.WatchEventRaisings;
            s_INIWatchEventRaisings = null;
            WatchEventShrinkMessageMilliSeconds = inINIWatchSRV.WatchEventShrinkMessageMilliSeconds;
        }
        /// <summary>
        /// Each key falls back to its default when it is absent. Both parsed caches are dropped so
        /// that the next read parses the newly loaded arrays. The changed flags are cleared last,
        /// so loaded values are not treated as edits.
        /// </summary>
        private static void doLoad()
        {
            s_EnableEventLogWatch = s_INIFile[c_EnableEventLogWatch].GetBoolSingleValue(true); //Default=1
            s_EventLogRaisingCheckWriteIntervalSeconds = s_INIFile[c_EventLogRaisingCheckWriteIntervalSeconds].GetIntSingleValue(300); //Default=5 minutes
            s_EventLogRaisingCheckErrorSeconds = s_INIFile[c_EventLogRaisingCheckErrorSeconds].GetIntSingleValue(120); //Default=2 minutes

            s_SelectEventLog_MyComputer = s_INIFile[c_SelectEventLog_MyComputer].GetBoolSingleValue(true); //Default=1
            s_SelectEventLog_TargetComputerName = s_INIFile[c_SelectEventLog_TargetComputerName].GetStringSingleValue(string.Empty);

            s_EnforceOldEventLogWatch = s_INIFile[c_EnforceOldEventLogWatch].GetBoolSingleValue(false);

            s_WatchEventRaisings = s_INIFile[c_WatchEventRaisings].Params; //Default=Empty
            s_INIWatchEventRaisings = null;
            s_ReleasedEvents = s_INIFile[c_ReleasedEvents].Params; //Default=Empty
            s_INIReleasedEvents = null;
            s_WatchEventShrinkMessageMilliSeconds = s_INIFile[c_WatchEventShrinkMessageMilliSeconds].GetIntSingleValue(5000); //Default=5 seconds

            s_RestartWatchService = s_INIFile[c_RestartWatchService].GetBoolSingleValue(false);

            doClearUpdate();
        }

        private static void doClearUpdate()
        {
            s_UpdatedEnableEventLogWatch = false;

            s_UpdatedEventLogRaisingCheckWriteIntervalSeconds = false;
            s_UpdatedEventLogRaisingCheckErrorSeconds = false;

            s_UpdatedSelectEventLog_MyComputer = false;
            s_UpdatedSelectEventLog_TargetComputerName = false;

            s_UpdatedEnforceOldEventLogWatch = false;

            s_UpdatedWatchEventRaisings = false;

            s_UpdatedReleasedEvents = false;

            s_UpdatedWatchEventShrinkMessageMilliSeconds = false;

            s_UpdatedRestartWatchService = false;
        }
        /// <summary>
        /// Creates a new INIFile object for the same path instead of refreshing the old one. It
        /// then reloads every value, so edits not yet saved are discarded.
        /// </summary>
        public static void Reload()
        {
            s_INIFile = new INIFile(INISystem.INIFileFolderPath, c_FileName, false, false);
            doLoad();
        }
        /// <summary>
        /// The two array keys are written whole through Params, while scalars use the typed
        /// setters. INIFile.Save runs even when nothing was flagged, and clearing the flags
        /// afterwards makes a second Save write no keys.
        /// </summary>
        public static void Save()
        {
            if (s_UpdatedEnableEventLogWatch == true)
            {
                s_INIFile[c_EnableEventLogWatch].SetBoolSingleValue(s_EnableEventLogWatch);
            }

            if (s_UpdatedEventLogRaisingCheckWriteIntervalSeconds == true)
            {
                s_INIFile[c_EventLogRaisingCheckWriteIntervalSeconds].SetIntSingleValue(s_EventLogRaisingCheckWriteIntervalSeconds);
            }

            if (s_UpdatedEventLogRaisingCheckErrorSeconds == true)
            {
                s_INIFile[c_EventLogRaisingCheckErrorSeconds].SetIntSingleValue(s_EventLogRaisingCheckErrorSeconds);
            }

            if (s_UpdatedSelectEventLog_MyComputer == true)
            {
                s_INIFile[c_SelectEventLog_MyComputer].SetBoolSingleValue(s_SelectEventLog_MyComputer);
            }

            if (s_UpdatedSelectEventLog_TargetComputerName == true)
            {
                s_INIFile[c_SelectEventLog_TargetComputerName].SetStringSingleValue(s_SelectEventLog_TargetComputerName);
            }

            if (s_UpdatedEnforceOldEventLogWatch == true)
            {
                s_INIFile[c_EnforceOldEventLogWatch].SetBoolSingleValue(s_EnforceOldEventLogWatch);
            }

            if (s_UpdatedWatchEventRaisings == true)
            {
                s_INIFile[c_WatchEventRaisings].Params = s_WatchEventRaisings;
            }

            if (s_UpdatedReleasedEvents == true)
            {
                s_INIFile[c_ReleasedEvents].Params = s_ReleasedEvents;
            }

            if (s_UpdatedWatchEventShrinkMessageMilliSeconds == true)
            {
                s_INIFile[c_WatchEventShrinkMessageMilliSeconds].SetIntSingleValue(s_WatchEventShrinkMessageMilliSeconds);
            }

            if (s_UpdatedRestartWatchService == true)
            {
                s_INIFile[c_RestartWatchService].SetBoolSingleValue(s_RestartWatchService);
            }

            s_INIFile.Save(UCSEnvironments.SystemCD);
            doClearUpdate();
        }
        #endregion Load and Save

        #endregion static
    }
    #endregion INIWatchSRV_EventLog
}
