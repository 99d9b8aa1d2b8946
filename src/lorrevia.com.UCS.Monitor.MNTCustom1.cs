/*
 * A custom record that also carries a graph type. It writes the fourteen base values and then the
 * graph type's name as a fifteenth column.
 */
using System.Collections.Generic;
using lorrevia.com.Bridge.Common;

namespace lorrevia.com.UCS.Monitor
{
    /// <summary>
    /// グラフ種別を持つカスタム記録
    /// </summary>
    public class MNTCustom1 : MNTCustomBase
    {
        /// <summary>
        /// グラフ種別
        /// </summary>
        public enum GraphTypeCode
        {
            /// <summary>
            /// 値のまま
            /// </summary>
            DirectOutput = 10,
            /// <summary>
            /// 0～100の率
            /// </summary>
            ToRate = 20,
        }

        /// <summary>
        /// Set once in the constructor and written only by GetValues.
        /// </summary>
        private GraphTypeCode m_GraphType;

        /// <summary>
        /// MNTCustom1を生成します。
        /// </summary>
        public MNTCustom1(WatcherTypeCode inWatcherType, UTCDateTime inMonitorTime, UTCDateTime inLastMonitorTime,
            string inCustomOrderNamePattern, string inCustomKeyStringPattern, string inCustomValueStringPattern,
            string inCustomKey1, string inCustomKey2, string inCustomKey3, string inCustomKey4, string inCustomKey5,
            CustomStatusCode inCustomStatus, string inCustomWatchCD, float inValue1, float inValue2, float inValue3, GraphTypeCode inGraphType)
            : base(inWatcherType, inMonitorTime, inLastMonitorTime, inCustomOrderNamePattern, inCustomKeyStringPattern, inCustomValueStringPattern,
                inCustomKey1, inCustomKey2, inCustomKey3, inCustomKey4, inCustomKey5, inCustomStatus, inCustomWatchCD, inValue1, inValue2, inValue3)
        {
            m_GraphType = inGraphType;
        }

        /// <summary>
        /// この読み取りの値
        /// </summary>
        protected override string[] GetValues()
        {
            // Starting from the base values keeps the graph type as the last column, after Value3.
            List<string> values = new List<string>(base.GetValues());
            // Written as a name, e.g. ToRate rather than 20; a value with no name would be written
            // as its number.
            values.Add(m_GraphType.ToString());
            return values.ToArray();
        }
    }
}
