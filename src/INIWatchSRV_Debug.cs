/*
 * Holds two debug settings read from an INI file in the shared INI folder: a refresh interval in
 * seconds and a flag for event-log filter logging. One shared instance is created on first access
 * and later reloads itself from disk whenever it is read after its next refresh time. Setters mark
 * a value as changed only when it really differs, and Save writes back just the marked keys. A
 * successful refresh reloads both values and clears the marks, so edits not yet saved are lost at
 * that point.
 */
using System;
using Microsoft.VisualBasic;

using lorrevia.com.Bridge.Common;
using lorrevia.com.UCS.Common;

namespace lorrevia.com.UCS.Watch
{
    #region INIWatchSRV_Debug
    public class INIWatchSRV_Debug
    {
        public const string c_FileName = "UCSWatchSRV_Debug.ini";

        #region static
        private static INIWatchSRV_Debug s_INIInstance;
        /// <summary>
        /// The first read builds the instance, which loads the file in its constructor. Later reads
        /// check InRefreshTime twice, once outside and once inside the lock. After one thread
        /// refreshes, doLoad moves NextRefreshTime forward, so threads waiting on the lock see
        /// false and skip the reload. If the file refresh returns false, NextRefreshTime stays in
        /// the past, and every later read tries again.
        /// </summary>
        public static INIWatchSRV_Debug INIInstance
        {
            get
            {
                if (s_INIInstance == null)
                {
                    s_INIInstance = new INIWatchSRV_Debug();
                }
                else
                {
                    if (s_INIInstance.InRefreshTime == true)
                    {
                        lock (s_INIInstance)
                        {
                            if (s_INIInstance.InRefreshTime == true)
                            {
                                s_INIInstance.Refresh();
                            }
                        }
                    }
                }
                return s_INIInstance;
            }
        }
        #endregion static

        public INIWatchSRV_Debug()
        {
            m_INIFile = new INIFile(INISystem.INIFileFolderPath, c_FileName, false, false);
            doLoad();
        }

        #region Refresh
        public UTCDateTime NextRefreshTime
        {
            get; private set;
        }
        /// <summary>
        /// A time equal to NextRefreshTime already counts as due. For example, a load at 10:00:00
        /// with a 30-second interval reads false until 10:00:30 and true from then on.
        /// </summary>
        public bool InRefreshTime
        {
            get
            {
                if (NextRefreshTime.DateTime > UTCDateTime.NowDateTime.DateTime)
                    return false;
                return true;
            }
        }
        /// <summary>
        /// The next refresh time uses the interval that was just read. A file value of 60 therefore
        /// schedules the next reload 60 seconds from now, and a missing key gives 30. Clearing the
        /// marks last stops freshly loaded values from looking like edits to Save.
        /// </summary>
        private void doLoad()
        {
            m_RefreshIntervalSeconds = m_INIFile[c_RefreshIntervalSeconds].GetIntSingleValue(30);
            m_EnableEventLogFilterLog = m_INIFile[c_EnableEventLogFilterLog].GetBoolSingleValue(false);

            NextRefreshTime = new UTCDateTime(UTCDateTime.NowDateTime.DateTime.AddSeconds(RefreshIntervalSeconds)); //サーバー時刻ベース

            doClearUpdate();
        }
        /// <summary>
        /// When the file refresh returns false, the current values and the refresh time are kept.
        /// </summary>
        public bool Refresh()
        {
            if (m_INIFile.Refresh() == false) return false;
            doLoad();
            return true;
        }
        #endregion Refresh
        #region Update Functions
        private void doClearUpdate()
        {
            m_UpdatedRefreshIntervalSeconds = false;
            m_UpdatedEnableEventLogFilterLog = false;
        }
        /// <summary>
        /// INIFile.Save runs even when no key was marked. Saving does not move NextRefreshTime.
        /// </summary>
        public void Save()
        {
            if (m_UpdatedRefreshIntervalSeconds == true)
            {
                m_INIFile[c_RefreshIntervalSeconds].SetIntSingleValue(m_RefreshIntervalSeconds);
            }
            if (m_UpdatedEnableEventLogFilterLog == true)
            {
                m_INIFile[c_EnableEventLogFilterLog].SetBoolSingleValue(m_EnableEventLogFilterLog);
            }

            m_INIFile.Save(UCSEnvironments.SystemCD);
            doClearUpdate();
        }
        #endregion Update Functions

        #region Members
        #region INIFile
        private Bridge.Common.INIFile m_INIFile;
        #endregion INIFile

        #region RefreshIntervalSeconds
        private const string c_RefreshIntervalSeconds = "RefreshIntervalSeconds";
        private int m_RefreshIntervalSeconds;
        private bool m_UpdatedRefreshIntervalSeconds;
        /// <summary>
        /// Assigning the current value again leaves the mark unset, so Save does not rewrite that
        /// key.
        /// </summary>
        public int RefreshIntervalSeconds
        {
            get { return m_RefreshIntervalSeconds; }
            set
            {
                if (m_RefreshIntervalSeconds != value)
                {
                    m_RefreshIntervalSeconds = value;
                    m_UpdatedRefreshIntervalSeconds = true;
                }
            }
        }
        #endregion RefreshIntervalSeconds
        #region EnableEventLogFilterLog
        private const string c_EnableEventLogFilterLog = "EnableEventLogFilterLog";
        private bool m_EnableEventLogFilterLog;
        private bool m_UpdatedEnableEventLogFilterLog;
        public bool EnableEventLogFilterLog
        {
            get { return m_EnableEventLogFilterLog; }
            set
            {
                if (m_EnableEventLogFilterLog != value)
                {
                    m_EnableEventLogFilterLog = value;
                    m_UpdatedEnableEventLogFilterLog = true;
                }
            }
        }
        #endregion EnableEventLogFilterLog
        #endregion Members
    }
    #endregion INIWatchSRV_Debug
}
