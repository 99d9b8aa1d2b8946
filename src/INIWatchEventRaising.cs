/*
 * Holds one event-log raising setting row and converts it to and from a 12-column CSV string. The
 * row has a log name, a display name, one flag per event level from Information to Critical, a
 * log-existence check flag and a released-event switch. The CSVString setter, also used by the
 * string constructor, checks each column and throws UserException at the first bad one, and it
 * fills defaults when a row has fewer columns. EventLogRaisingCheck combines the stored flag with
 * a live check of the log name. CheckReleaseEvent matches a source and event ID against a list
 * that INIReleasedEvents loads from INIWatchSRV_EventLog on first read.
 */
using lorrevia.com.Bridge.Common;

namespace lorrevia.com.UCS.Watch
{
    /// <summary>
    /// UCSWatchSRV.ini ファイル INIWatchSRV.WatchEventRaisings Class
    /// </summary>
    public class INIWatchEventRaising
    {
        /// <summary>
        /// Must be non-empty when set through CSVString; SameCheckLogName compares it ignoring
        /// case.
        /// </summary>
        private string m_LogName;
        private string m_LogDisplayName;
        /// <summary>
        /// One flag per event level. CSVString writes them with bool.ToString ("True"/"False") and
        /// reads them back with bool.TryParse, which accepts either case.
        /// </summary>
        private bool m_InformationRaising;
        private bool m_WarningRaising;
        private bool m_ErrorRaising;
        private bool m_SuccessAuditRaising;
        private bool m_FailureAuditRaising;
        private bool m_LogAlwaysRaising;
        private bool m_VerboseRaising;
        private bool m_CriticalRaising;
        /// <summary>
        /// Holds the stored value only; the EventLogRaisingCheck getter can still report false when
        /// this is true.
        /// </summary>
        private bool m_EventLogRaisingCheck;

        private bool m_UseReleasedEvents;
        /// <summary>
        /// Null until INIReleasedEvents is first read, then cached for the life of the object.
        /// </summary>
        private INIReleasedEvent[] m_INIReleasedEvents;

        /// <summary>
        /// Column positions in the CSV row. The getter writes all 12, and the setter reads the
        /// higher positions only when the row is long enough.
        /// </summary>
        private const int c_EventRaisingIndex_LogName = 0;
        private const int c_EventRaisingIndex_LogDisplayName = 1;
        private const int c_EventRaisingIndex_Information = 2;
        private const int c_EventRaisingIndex_Warning = 3;
        private const int c_EventRaisingIndex_Error = 4;
        private const int c_EventRaisingIndex_SuccessAudit = 5;
        private const int c_EventRaisingIndex_FailureAudit = 6;
        private const int c_EventRaisingIndex_LogAlways = 7;
        private const int c_EventRaisingIndex_Verbose = 8;
        private const int c_EventRaisingIndex_Critical = 9;
        private const int c_EventLogRaisingCheck = 10;
        private const int c_UseReleasedEvents = 11;

        /// <summary>
        /// イベントログ名
        /// </summary>
        public string LogName { get { return m_LogName; } set { m_LogName = value; } }
        
        /// <summary>
        /// イベントログ表示名
        /// </summary>
        public string LogDisplayName { get { return m_LogDisplayName; } set { m_LogDisplayName = value; } }

        /// <summary>
        /// イベントログ名照合
        /// </summary>
        /// <param name="inLogName">扱うイベントログ名</param>
        /// <returns>Trueで、LogNameが同じ</returns>
        public bool SameCheckLogName(string inLogName)
        {
            // Compares ignoring case. string.Compare treats two nulls as equal and null as less
            // than any string, so a null argument matches only a null LogName.
            return (string.Compare(m_LogName, inLogName, true) == 0);
        }

        /// <summary>
        /// Information
        /// </summary>
        public bool InformationRaising { get { return m_InformationRaising; } set { m_InformationRaising = value; } }
        /// <summary>
        /// Warning
        /// </summary>
        public bool WarningRaising { get { return m_WarningRaising; } set { m_WarningRaising = value; } }
        /// <summary>
        /// Error
        /// </summary>
        public bool ErrorRaising { get { return m_ErrorRaising; } set { m_ErrorRaising = value; } }
        /// <summary>
        /// SuccessAudit
        /// </summary>
        public bool SuccessAuditRaising { get { return m_SuccessAuditRaising; } set { m_SuccessAuditRaising = value; } }
        /// <summary>
        /// FailureAudit
        /// </summary>
        public bool FailureAuditRaising { get { return m_FailureAuditRaising; } set { m_FailureAuditRaising = value; } }
        /// <summary>
        /// LogAlways
        /// </summary>
        public bool LogAlwaysRaising { get { return m_LogAlwaysRaising; } set { m_LogAlwaysRaising = value; } }
        /// <summary>
        /// Verbose
        /// </summary>
        public bool VerboseRaising { get { return m_VerboseRaising; } set { m_VerboseRaising = value; } }
        /// <summary>
        /// Critical
        /// </summary>
        public bool CriticalRaising { get { return m_CriticalRaising; } set { m_CriticalRaising = value; } }

        /// <summary>
        /// Eventログ発行チェック、 ▼ExcelMacroでのLogName変更時などを考慮して、Getをオーバーライド▼
        /// </summary>
        public bool EventLogRaisingCheck
        { 
            // Returns false whenever neither EventLogMember check accepts the current LogName, so
            // a log name changed after loading is checked again on every read. Otherwise the
            // stored flag is returned unchanged.
            get 
            {
                if (!EventLogMember.CheckSystemEventLog(m_LogName) 
                    && !EventLogMember.CheckApplicationEventLog(m_LogName))
                {
                    return false;
                }
                return m_EventLogRaisingCheck;
            } 
            // Stores the flag as given. The CSVString getter writes this stored value, not the
            // checked result of the getter.
            set { m_EventLogRaisingCheck = value; } 
        }

        /// <summary>
        /// EventID以外に、リリース事象名も使用可能とする場合true。
        /// </summary>
        public bool UseReleasedEvents { get { return m_UseReleasedEvents; } set { m_UseReleasedEvents = value; } }

        /// <summary>
        /// リリース事象一覧
        /// </summary>
        public INIReleasedEvent[] INIReleasedEvents
        {
            get
            {
                // Loads only on the first read. With UseReleasedEvents true, the list comes from
                // INIWatchSRV_EventLog for the current LogName; otherwise an empty array is
                // cached. Because the result is cached, later changes to UseReleasedEvents or
                // LogName do not reload it.
                if (m_INIReleasedEvents == null)
                {
                    if (UseReleasedEvents)
                    {
                        m_INIReleasedEvents = INIWatchSRV_EventLog.GetReleasedEvents(LogName);
                    }
                    else
                    {
                        m_INIReleasedEvents = new INIReleasedEvent[] { };
                    }
                }
                return m_INIReleasedEvents;
            }
        }

        /// <summary>
        /// Trueではリリース事象に合致。
        /// UseReleasedEventsがfalse、ソース・EventIDがマッチしない場合はfalse。
        /// </summary>
        /// <param name="inSource">ソース</param>
        /// <param name="inEventID">EventID</param>
        /// <returns></returns>
        public bool CheckReleaseEvent(string inSource , long inEventID)
        {
            // With the switch off, no lookup is done and the cached list is never loaded by this
            // method.
            if (!UseReleasedEvents)
            {
                return false;
            }
            // リリース事象内部でチェック。
            foreach (INIReleasedEvent la_INIReleasedEvent in INIReleasedEvents)
            {
                // A match needs the source to be equal ignoring case and the event ID to be
                // exactly equal. The first match ends the scan, and an empty list gives false.
                if (string.Compare(la_INIReleasedEvent.Source , inSource , true) == 0 &&
                    la_INIReleasedEvent.EventID == inEventID)
                {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// CSV文字列読み書き
        /// </summary>
        public string CSVString
        {
            get
            {
                // Twelve columns, one per index constant, so every field is written however many
                // columns the row had when it was read.
                CSV la_CSV = new CSV(12);
                la_CSV[c_EventRaisingIndex_LogName] = m_LogName;
                la_CSV[c_EventRaisingIndex_LogDisplayName] = m_LogDisplayName;
                la_CSV[c_EventRaisingIndex_Information] = m_InformationRaising.ToString();
                la_CSV[c_EventRaisingIndex_Warning] = m_WarningRaising.ToString();
                la_CSV[c_EventRaisingIndex_Error] = m_ErrorRaising.ToString();
                la_CSV[c_EventRaisingIndex_SuccessAudit] = m_SuccessAuditRaising.ToString();
                la_CSV[c_EventRaisingIndex_FailureAudit] = m_FailureAuditRaising.ToString();
                la_CSV[c_EventRaisingIndex_LogAlways] = m_LogAlwaysRaising.ToString();
                la_CSV[c_EventRaisingIndex_Verbose] = m_VerboseRaising.ToString();
                la_CSV[c_EventRaisingIndex_Critical] = m_CriticalRaising.ToString();
                la_CSV[c_EventLogRaisingCheck] = m_EventLogRaisingCheck.ToString();
                la_CSV[c_UseReleasedEvents] = m_UseReleasedEvents.ToString();
                return la_CSV.Plain;
            }
            set
            {
                CSV la_CSV;
                try
                {
                    // A UserException from CSV parsing is replaced by one with a fixed message;
                    // any other exception passes through unchanged.
                    la_CSV = new CSV(value);
                }
                catch (UserException)
                {
                    throw new UserException("WatchEventRaising Error --- CSV Format");
                }
                catch
                {
                    throw;
                }
                m_LogName = la_CSV[c_EventRaisingIndex_LogName];
                // Empty log and display names are rejected, so a successfully parsed object always
                // has both.
                if (m_LogName.Length==0)
                {
                    throw new UserException("WatchEventRaising Error --- Invalid LogName");
                }
                m_LogDisplayName = la_CSV[c_EventRaisingIndex_LogDisplayName];
                if (m_LogDisplayName.Length == 0)
                {
                    throw new UserException("WatchEventRaising Error --- Invalid LogDisplayName");
                }
                // The five flags up to FailureAudit are required in every row. TryParse writes
                // each straight into its field, so fields parsed before a failing column keep
                // their new values when the exception is thrown.
                if (!bool.TryParse(la_CSV[c_EventRaisingIndex_Information], out m_InformationRaising))
                {
                    throw new UserException("WatchEventRaising Error --- Invalid InformationRaising");
                }
                if (!bool.TryParse(la_CSV[c_EventRaisingIndex_Warning], out m_WarningRaising))
                {
                    throw new UserException("WatchEventRaising Error --- Invalid WarningRaising");
                }
                if (!bool.TryParse(la_CSV[c_EventRaisingIndex_Error], out m_ErrorRaising))
                {
                    throw new UserException("WatchEventRaising Error --- Invalid ErrorRaising");
                }
                if (!bool.TryParse(la_CSV[c_EventRaisingIndex_SuccessAudit], out m_SuccessAuditRaising))
                {
                    throw new UserException("WatchEventRaising Error --- Invalid SuccessAuditRaising");
                }
                if (!bool.TryParse(la_CSV[c_EventRaisingIndex_FailureAudit], out m_FailureAuditRaising))
                {
                    throw new UserException("WatchEventRaising Error --- Invalid FailureAuditRaising");
                }
                // Rows with fewer than 10 columns have no LogAlways, Verbose or Critical column.
                // LogAlways and Verbose then copy Information, and Critical copies Error: a row
                // with Information True and Error False gives LogAlways True, Verbose True and
                // Critical False.
                if (la_CSV.Items.Length < c_EventLogRaisingCheck)// Ver.1.2.4.0までを考慮。
                {
                    m_LogAlwaysRaising = m_InformationRaising;
                    m_VerboseRaising = m_InformationRaising;
                    m_CriticalRaising = m_ErrorRaising;
                }
                else
                {
                    if (!bool.TryParse(la_CSV[c_EventRaisingIndex_LogAlways], out m_LogAlwaysRaising))
                    {
                        throw new UserException("WatchEventRaising Error --- Invalid LogAlwaysRaising");
                    }
                    if (!bool.TryParse(la_CSV[c_EventRaisingIndex_Verbose], out m_VerboseRaising))
                    {
                        throw new UserException("WatchEventRaising Error --- Invalid VerboseRaising");
                    }
                    if (!bool.TryParse(la_CSV[c_EventRaisingIndex_Critical], out m_CriticalRaising))
                    {
                        throw new UserException("WatchEventRaising Error --- Invalid CriticalRaising");
                    }
                }
                // Rows with fewer than 11 columns set the check flag to true; the property setter
                // stores that value directly.
                if (la_CSV.Items.Length < c_UseReleasedEvents) // Ver.1.2.3.0までを考慮。
                {
                    EventLogRaisingCheck = true;
                }
                else
                {
                    if (!bool.TryParse(la_CSV[c_EventLogRaisingCheck], out m_EventLogRaisingCheck))
                    {
                        throw new UserException("WatchEventRaising Error --- Invalid EventLogRaisingCheck");
                    }
                }
                // Only a full 12-column row can turn released events on. A 10-column row therefore
                // reads LogAlways, Verbose and Critical from the row, but takes true for the check
                // flag and false for released events.
                if (la_CSV.Items.Length < 12) // Ver.1.2.2.0までを考慮。
                {
                    UseReleasedEvents = false;
                }
                else
                {
                    if (!bool.TryParse(la_CSV[c_UseReleasedEvents], out m_UseReleasedEvents))
                    {
                        throw new UserException("WatchEventRaising Error --- Invalid UseReleasedEvents");
                    }
                }
            }
        }
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public INIWatchEventRaising()
        {
            // The defaults turn on only the log-existence check; all level flags and released
            // events start off. Both names start empty, which the CSV setter itself would reject.
            m_LogName = string.Empty;
            m_LogDisplayName = string.Empty;
            m_InformationRaising = false;
            m_WarningRaising = false;
            m_ErrorRaising = false;
            m_SuccessAuditRaising = false;
            m_FailureAuditRaising = false;
            m_LogAlwaysRaising = false;
            m_VerboseRaising = false;
            m_CriticalRaising = false;
            m_EventLogRaisingCheck = true;
            m_UseReleasedEvents = false;
        }
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public INIWatchEventRaising(string inCSVString)
        {
            // Every field comes from the CSV setter, which throws UserException on an invalid
            // column, so a constructed object has passed all of its checks.
            CSVString = inCSVString;
        }
    }
}
