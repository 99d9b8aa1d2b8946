/*
 * Picks the CPU condition row that applies to a record and judges the record's readings against
 * it.
 */
using System;
using lorrevia.com.Bridge.Common;
using lorrevia.com.UCS.Monitor;

namespace lorrevia.com.UCS.Central
{
    /// <summary>
    /// CPU使用率の異常条件：使用率がしきい値以上なら異常
    /// </summary>
    public static class ErrorCondition_CPUBusy
    {
        /// <summary>
        /// 記録と日時に合う最初の条件を返します（なければnull）。
        /// </summary>
        public static TBLErrorCondition_CPUBusy GetErrorCondition(TBLErrorCondition[] inTBLErrorConditions, UTCDateTime inOccurredTime, MNTCPUBusy inMNTCPUBusy)
        {
            // The row's InstanceName is compared with the record's CPUName; an empty InstanceName
            // matches any CPU.
            return TBLErrorCondition.Find<TBLErrorCondition_CPUBusy>(inTBLErrorConditions, inOccurredTime, row => TBLErrorCondition.MatchName(row.InstanceName, inMNTCPUBusy.CPUName));
        }

        /// <summary>
        /// 記録のすべての読み取りが条件を満たすか調べます。
        /// </summary>
        public static bool CheckErrorConditionIsGood(TBLErrorCondition_CPUBusy inTBLErrorCondition, MNTCPUBusy inMNTCPUBusy)
        {
            // Good only if every reading is strictly below the threshold. With a threshold of 90,
            // readings 85 and 92 fail, and an empty Readings array passes.
            return Array.TrueForAll(inMNTCPUBusy.Readings, item => { MNTCPUBusy reading = (MNTCPUBusy)item; return reading.Value < inTBLErrorCondition.Threshold; });
        }
    }
}
