/*
 * Base for custom records identified by five keys, carrying three numeric values and text patterns
 * supplied by the caller. The constructor stores everything as given. GetValues writes these
 * fields as fourteen columns in a fixed order, which subclasses can extend, as MNTCustom1 does.
 * Status and appended readings come from MNTBase_WithStatus.
 */
using lorrevia.com.Bridge.Common;

namespace lorrevia.com.UCS.Monitor
{
    /// <summary>
    /// 5つのカスタムキーで識別するカスタム記録
    /// </summary>
    public abstract class MNTCustomBase : MNTBase_WithStatus
    {
        /// <summary>
        /// 記録の出所
        /// </summary>
        public enum CustomStatusCode
        {
            /// <summary>
            /// パフォーマンスモニター
            /// </summary>
            FromPerformanceMonitor = 10,
            /// <summary>
            /// カスタム監視
            /// </summary>
            FromUCSWatchMonitor = 20,
        }

        /// <summary>
        /// Previous monitor time, written first; the record's own time is written separately by
        /// GetRow.
        /// </summary>
        private UTCDateTime m_LastMonitorTime;
        private string m_CustomOrderNamePattern;
        private string m_CustomKeyStringPattern;
        private string m_CustomValueStringPattern;
        /// <summary>
        /// Tells whether the record came from the performance monitor or from a custom watch, and
        /// is written by name.
        /// </summary>
        private CustomStatusCode m_CustomStatus;
        private string m_CustomWatchCD;

        /// <summary>
        /// キー1
        /// </summary>
        public string CustomKey1 { get; private set; }

        /// <summary>
        /// キー2（カテゴリ名）
        /// </summary>
        public string CustomKey2 { get; private set; }

        /// <summary>
        /// キー3（カウンタ名）
        /// </summary>
        public string CustomKey3 { get; private set; }

        /// <summary>
        /// キー4（インスタンス名）
        /// </summary>
        public string CustomKey4 { get; private set; }

        /// <summary>
        /// キー5
        /// </summary>
        public string CustomKey5 { get; private set; }

        /// <summary>
        /// 値1
        /// </summary>
        public float Value1 { get; private set; }

        /// <summary>
        /// 値2
        /// </summary>
        public float Value2 { get; private set; }

        /// <summary>
        /// 値3
        /// </summary>
        public float Value3 { get; private set; }

        /// <summary>
        /// MNTCustomBaseを生成します。
        /// </summary>
        protected MNTCustomBase(WatcherTypeCode inWatcherType, UTCDateTime inMonitorTime, UTCDateTime inLastMonitorTime,
            string inCustomOrderNamePattern, string inCustomKeyStringPattern, string inCustomValueStringPattern,
            string inCustomKey1, string inCustomKey2, string inCustomKey3, string inCustomKey4, string inCustomKey5,
            CustomStatusCode inCustomStatus, string inCustomWatchCD, float inValue1, float inValue2, float inValue3)
            : base(inWatcherType, inMonitorTime)
        {
            // No argument is checked here; a null string is written as an empty column because
            // SaveUCSMonitorFile replaces null with an empty string.
            m_LastMonitorTime = inLastMonitorTime;
            m_CustomOrderNamePattern = inCustomOrderNamePattern;
            m_CustomKeyStringPattern = inCustomKeyStringPattern;
            m_CustomValueStringPattern = inCustomValueStringPattern;
            CustomKey1 = inCustomKey1;
            CustomKey2 = inCustomKey2;
            CustomKey3 = inCustomKey3;
            CustomKey4 = inCustomKey4;
            CustomKey5 = inCustomKey5;
            m_CustomStatus = inCustomStatus;
            m_CustomWatchCD = inCustomWatchCD;
            Value1 = inValue1;
            Value2 = inValue2;
            Value3 = inValue3;
        }

        /// <summary>
        /// この読み取りの値
        /// </summary>
        protected override string[] GetValues()
        {
            // Column order is fixed: last time, three patterns, five keys, status, watch code,
            // three values. Changing it shifts every later column in the saved files. The values
            // go through ToText, so 0.25 stays 0.25 in any locale.
            return new string[] { m_LastMonitorTime.SaveDateTime, m_CustomOrderNamePattern, m_CustomKeyStringPattern, m_CustomValueStringPattern,
                CustomKey1, CustomKey2, CustomKey3, CustomKey4, CustomKey5, m_CustomStatus.ToString(), m_CustomWatchCD, ToText(Value1), ToText(Value2), ToText(Value3) };
        }
    }
}
