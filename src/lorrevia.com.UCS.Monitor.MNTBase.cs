/*
 * Base for monitor records that are appended as CSV lines to a daily file for each record class.
 * SaveUCSMonitorFile gets the rows from GetRows and escapes line breaks in each value. It appends
 * each row to the file named by the class and the first eight characters of that row's reading
 * time. GetRow builds each row from the class name, watcher type, reading time, an optional
 * status, and the subclass's GetValues.
 */
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using lorrevia.com.Bridge.Common;

namespace lorrevia.com.UCS.Monitor
{
    /// <summary>
    /// 監視記録の基底クラス。Monitor/&lt;記録クラス&gt;_&lt;UTC yyyyMMdd&gt;.csv に1読み取り1行で書きます。
    /// </summary>
    public abstract class MNTBase
    {
        /// <summary>
        /// Static, so all records in the process share one lock and their appends do not
        /// interleave.
        /// </summary>
        private static readonly object s_Lock = new object();

        /// <summary>
        /// Unlike OccurredTime, this stays at the construction time, so appended readings keep
        /// their own timestamps in their rows.
        /// </summary>
        private UTCDateTime m_ReadingTime;

        /// <summary>
        /// 監視種別
        /// </summary>
        public WatcherTypeCode WatcherType { get; private set; }

        /// <summary>
        /// 読み取り日時（読み取りを追加した記録では最新の読み取りの日時）
        /// </summary>
        public UTCDateTime OccurredTime { get; protected set; }

        /// <summary>
        /// MNTBaseを生成します。
        /// </summary>
        /// <param name="inWatcherType">監視種別</param>
        /// <param name="inOccurredTime">読み取り日時</param>
        protected MNTBase(WatcherTypeCode inWatcherType, UTCDateTime inOccurredTime)
        {
            WatcherType = inWatcherType;
            OccurredTime = inOccurredTime;
            m_ReadingTime = inOccurredTime;
        }

        /// <summary>
        /// この読み取りの値（コンストラクタの値の順）
        /// </summary>
        protected abstract string[] GetValues();

        /// <summary>
        /// 監視ファイルに書く列（記録クラス、監視種別、読み取り日時、状態（状態つきの記録）、値）を行ごとに返します。
        /// </summary>
        internal virtual List<string[]> GetRows()
        {
            return new List<string[]> { GetRow(this, null) };
        }

        /// <summary>
        /// 1読み取りの列を作ります。
        /// </summary>
        internal string[] GetRow(MNTBase inReading, string inStatus)
        {
            // Class name and watcher type come from this record, while the time and values come
            // from inReading, so a record can write readings it holds.
            List<string> row = new List<string> { GetType().Name, WatcherType.ToString(), inReading.m_ReadingTime.SaveDateTime };
            if (inStatus != null)
            {
                row.Add(inStatus);
            }
            row.AddRange(inReading.GetValues());
            return row.ToArray();
        }

        /// <summary>
        /// 監視ファイルに追記します。
        /// </summary>
        public void SaveUCSMonitorFile()
        {
            string folderPath = Path.Combine(BRGEnvironments.RootFolderPath, "Monitor");
            lock (s_Lock)
            {
                Directory.CreateDirectory(folderPath);
                foreach (string[] row in GetRows())
                {
                    CSV csv = new CSV(row.Length);
                    for (int index = 0; index < row.Length; index++)
                    {
                        // A reading is one line of the file, so line breaks in a value are written as \n.
                        csv[index] = (row[index] ?? string.Empty).Replace("\r\n", "\n").Replace("\r", "\n").Replace("\n", "\\n");
                    }
                    // Each row picks its file by its own reading time, so the readings of one
                    // record can land in different daily files.
                    string filePath = Path.Combine(folderPath, GetType().Name + "_" + row[2].Substring(0, 8) + ".csv");
                    File.AppendAllText(filePath, csv.Plain + "\n", new UTF8Encoding(false));
                }
            }
        }

        /// <summary>
        /// 数値を保存用の文字列にします。
        /// </summary>
        protected static string ToText(double inValue)
        {
            // Invariant culture keeps a dot as the decimal separator, e.g. 12.5, whatever the
            // system locale.
            return inValue.ToString(CultureInfo.InvariantCulture);
        }
    }
}
