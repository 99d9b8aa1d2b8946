/*
 * Lists the event logs that can be watched as two fixed arrays: Application, Security, Setup and
 * System for the newer event log API, and the same without Setup for the older one.
 * FindLogNameInEventLogMembers picks the array from EventLogData.APIType, so the OS version
 * decides whether Setup is accepted. All name checks ignore case.
 */
using System;

namespace lorrevia.com.Bridge.Common
{
    /// <summary>
    /// 監視できるイベントログ
    /// </summary>
    public class EventLogMember
    {
        private const string c_Application = "Application";
        private const string c_Security = "Security";
        private const string c_Setup = "Setup";
        private const string c_System = "System";

        /// <summary>
        /// The properties below return these arrays directly, so every caller shares the same
        /// instances.
        /// </summary>
        private static EventLogMember[] s_EventLogMembers = new EventLogMember[]
        {
            new EventLogMember(c_Application), new EventLogMember(c_Security), new EventLogMember(c_Setup), new EventLogMember(c_System)
        };

        private static EventLogMember[] s_EventLogMembers_OldAPI = new EventLogMember[]
        {
            new EventLogMember(c_Application), new EventLogMember(c_Security), new EventLogMember(c_System)
        };

        /// <summary>
        /// 新APIで監視できるログ
        /// </summary>
        public static EventLogMember[] EventLogMembers
        {
            get { return s_EventLogMembers; }
        }

        /// <summary>
        /// 旧APIで監視できるログ
        /// </summary>
        public static EventLogMember[] EventLogMembers_OldAPI
        {
            get { return s_EventLogMembers_OldAPI; }
        }

        /// <summary>
        /// ログ名
        /// </summary>
        public string LogName { get; private set; }

        /// <summary>
        /// ログの表示名
        /// </summary>
        public string LogDisplayName { get; private set; }

        private EventLogMember(string inLogName)
        {
            LogName = inLogName;
            // The display name is simply the log name.
            LogDisplayName = inLogName;
        }

        /// <summary>
        /// Systemログか調べます（大小文字無視）。
        /// </summary>
        public static bool CheckSystemEventLog(string inLogName)
        {
            // string.Compare with ignoreCase true uses the current culture; "system" and "SYSTEM"
            // both match.
            return string.Compare(inLogName, c_System, true) == 0;
        }

        /// <summary>
        /// Applicationログか調べます（大小文字無視）。
        /// </summary>
        public static bool CheckApplicationEventLog(string inLogName)
        {
            return string.Compare(inLogName, c_Application, true) == 0;
        }

        /// <summary>
        /// 使用中のAPIで監視できるログか調べます。
        /// </summary>
        public static bool FindLogNameInEventLogMembers(string inLogName)
        {
            // APIType is evaluated on each call; on Windows NT below version 6 the older list
            // applies, so "Setup" returns false there.
            EventLogMember[] members = EventLogData.APIType == EventLogData.APITypeCode.Modernized ? s_EventLogMembers : s_EventLogMembers_OldAPI;
            return Array.Exists(members, member => string.Compare(member.LogName, inLogName, true) == 0);
        }
    }
}
