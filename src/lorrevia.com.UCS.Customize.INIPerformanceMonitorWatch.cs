/*
 * Loads performance-monitor watch settings from UCSPerformanceMonitorWatch.ini into one shared
 * instance. GetInstance creates that instance on the first call. On later calls it asks the INI
 * file whether it changed and, if so, reloads every property. Creation and reload both happen
 * under one lock.
 */
using System.Collections.Generic;
using lorrevia.com.Bridge.Common;
using lorrevia.com.UCS.Common;

namespace lorrevia.com.UCS.Customize
{
    /// <summary>
    /// パフォーマンスモニター監視の設定（INI/UCSPerformanceMonitorWatch.ini）。共有の1インスタンスで、ファイルが変われば読み直します。
    /// </summary>
    public class INIPerformanceMonitorWatch
    {
        /// <summary>
        /// INIファイル名
        /// </summary>
        public const string c_FileName = "UCSPerformanceMonitorWatch.ini";

        /// <summary>
        /// Guards both creation and reload of the shared instance.
        /// </summary>
        private static readonly object s_Lock = new object();
        private static INIPerformanceMonitorWatch s_Instance;

        /// <summary>
        /// Kept so that Refresh can later detect a changed file.
        /// </summary>
        private INIFile m_INIFile;

        /// <summary>
        /// 監視間隔（秒、既定 60）
        /// </summary>
        public int WatchIntervalSeconds { get; private set; }

        /// <summary>
        /// 書き込み間隔（秒、既定 900）
        /// </summary>
        public int WriteMonitorIntervalSeconds { get; private set; }

        /// <summary>
        /// 異常時の書き込み間隔（秒、既定 300）
        /// </summary>
        public int WriteMonitorIntervalSeconds_Short { get; private set; }

        /// <summary>
        /// 異常時の短い間隔での書き込み回数（既定 5）
        /// </summary>
        public int WriteMonitorShortIntervalOutputNumber { get; private set; }

        /// <summary>
        /// スレッドあたりのカウンタ数（既定 1）
        /// </summary>
        public int MaximumInstanceCountPerThread { get; private set; }

        /// <summary>
        /// 最大スレッド数（既定 5）
        /// </summary>
        public int MaximumThreadCount { get; private set; }

        /// <summary>
        /// 監視するカウンタ
        /// </summary>
        public WatchCounterInfo[] WatchCounterInfos { get; private set; }

        /// <summary>
        /// Private, so GetInstance is the only way to obtain an instance.
        /// </summary>
        private INIPerformanceMonitorWatch()
        {
            m_INIFile = new INIFile(INISystem.INIFileFolderPath, c_FileName, false);
            doLoad();
        }

        /// <summary>
        /// 共有のインスタンスを取得します（ファイルが変わっていれば読み直します）。
        /// </summary>
        public static INIPerformanceMonitorWatch GetInstance()
        {
            lock (s_Lock)
            {
                if (s_Instance == null)
                {
                    s_Instance = new INIPerformanceMonitorWatch();
                }
                else if (s_Instance.m_INIFile.Refresh())
                {
                    // The reload replaces the properties of the same object, so callers already
                    // holding it see the new values too.
                    s_Instance.doLoad();
                }
                return s_Instance;
            }
        }

        private void doLoad()
        {
            // Each key falls back to its default when absent; for example, WatchIntervalSeconds
            // becomes 60.
            WatchIntervalSeconds = m_INIFile["WatchIntervalSeconds"].GetIntSingleValue(60);
            WriteMonitorIntervalSeconds = m_INIFile["WriteMonitorIntervalSeconds"].GetIntSingleValue(900);
            WriteMonitorIntervalSeconds_Short = m_INIFile["WriteMonitorIntervalSeconds_Short"].GetIntSingleValue(300);
            WriteMonitorShortIntervalOutputNumber = m_INIFile["WriteMonitorShortIntervalOutputNumber"].GetIntSingleValue(5);
            MaximumInstanceCountPerThread = m_INIFile["MaximumInstanceCountPerThread"].GetIntSingleValue(1);
            MaximumThreadCount = m_INIFile["MaximumThreadCount"].GetIntSingleValue(5);
            List<WatchCounterInfo> watchCounterInfos = new List<WatchCounterInfo>();
            // Each value of this key is one CSV row. A bad row throws from WatchCounterInfo, so
            // the numeric settings of this load are already set while WatchCounterInfos keeps its
            // previous array.
            foreach (string row in m_INIFile["WatchCounterInfos"].Params)
            {
                watchCounterInfos.Add(new WatchCounterInfo(row));
            }
            // A new array is built, so a reader holding the previous array is not affected by a
            // reload.
            WatchCounterInfos = watchCounterInfos.ToArray();
        }
    }
}
