/*
 * Records how many processes are running under one process name, stamped with the current time
 * when the object is built. GetValues returns the process name, the count and the display name as
 * strings, in the same order the constructor takes them.
 */
using lorrevia.com.Bridge.Common;

namespace lorrevia.com.UCS.Monitor
{
    /// <summary>
    /// 1つのプロセス名の実行数の記録
    /// </summary>
    public class MNTProcess : MNTBase
    {
        private string m_ProcessName;
        private string m_DisplayProcessName;

        /// <summary>
        /// 実行中のプロセス数
        /// </summary>
        public int ProcessCount { get; private set; }

        /// <summary>
        /// MNTProcessを生成します。日時は現在日時です。
        /// </summary>
        public MNTProcess(WatcherTypeCode inWatcherType, string inProcessName, int inProcessCount, string inDisplayProcessName)
            : base(inWatcherType, UTCDateTime.NowDateTime)
        {
            m_ProcessName = inProcessName;
            // A count of 0 is stored and written as "0" like any other value.
            ProcessCount = inProcessCount;
            m_DisplayProcessName = inDisplayProcessName;
        }

        /// <summary>
        /// この読み取りの値
        /// </summary>
        protected override string[] GetValues()
        {
            return new string[] { m_ProcessName, ProcessCount.ToString(), m_DisplayProcessName };
        }
    }
}
