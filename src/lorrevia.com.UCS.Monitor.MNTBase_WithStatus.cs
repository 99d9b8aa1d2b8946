/*
 * Adds a good or bad status to a record and lets later readings be appended to it, so they are all
 * written with this record's status. The record starts as good, holds itself as its first reading,
 * and GetRows writes one row for each held reading.
 */
using System.Collections.Generic;

namespace lorrevia.com.UCS.Monitor
{
    /// <summary>
    /// 状態を持ち、後の読み取りを追加して保留できる監視記録
    /// </summary>
    public abstract class MNTBase_WithStatus : MNTBase
    {
        private List<MNTBase_WithStatus> m_Readings;

        /// <summary>
        /// 状態
        /// </summary>
        public WatcherStatusCode WatcherStatus { get; private set; }

        /// <summary>
        /// 状態が良好か
        /// </summary>
        public bool WatcherStatusIsGood
        {
            get { return WatcherStatus == WatcherStatusCode.Status100_Good; }
            set { WatcherStatus = value ? WatcherStatusCode.Status100_Good : WatcherStatusCode.Status900_Bad; }
        }

        /// <summary>
        /// この記録が持つ読み取り（自分と追加された読み取り）
        /// </summary>
        internal MNTBase_WithStatus[] Readings
        {
            get { return m_Readings.ToArray(); }
        }

        /// <summary>
        /// MNTBase_WithStatusを生成します。
        /// </summary>
        protected MNTBase_WithStatus(WatcherTypeCode inWatcherType, Bridge.Common.UTCDateTime inOccurredTime)
            : base(inWatcherType, inOccurredTime)
        {
            // The record is its own first reading, so Readings is never empty.
            m_Readings = new List<MNTBase_WithStatus> { this };
            WatcherStatus = WatcherStatusCode.Status100_Good;
        }

        /// <summary>
        /// 同じインスタンスの後の読み取りを追加します。日時は最新の読み取りの日時になります。
        /// </summary>
        public void AppendMonitor(MNTBase_WithStatus inMNTBase)
        {
            m_Readings.Add(inMNTBase);
            // Only OccurredTime moves. The appended reading's own status and its own appended
            // readings are not used.
            OccurredTime = inMNTBase.OccurredTime;
        }

        /// <summary>
        /// すべての読み取りを、この記録の状態で書きます。
        /// </summary>
        internal override List<string[]> GetRows()
        {
            List<string[]> rows = new List<string[]>();
            foreach (MNTBase_WithStatus reading in m_Readings)
            {
                // Every row uses this record's current status, so changing the status after
                // appending changes all rows.
                rows.Add(GetRow(reading, WatcherStatus.ToString()));
            }
            return rows;
        }
    }
}
