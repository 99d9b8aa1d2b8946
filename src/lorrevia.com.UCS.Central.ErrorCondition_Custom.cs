/*
 * Picks the custom condition row that applies to a record and judges each reading's first value
 * against the row's threshold.
 */
using System;
using lorrevia.com.Bridge.Common;
using lorrevia.com.UCS.Monitor;

namespace lorrevia.com.UCS.Central
{
    /// <summary>
    /// カスタム記録の異常条件：値がしきい値以上なら異常
    /// </summary>
    public static class ErrorCondition_Custom
    {
        /// <summary>
        /// 記録と日時に合う最初の条件を返します（なければnull）。
        /// </summary>
        public static TBLErrorCondition_Custom GetErrorCondition(TBLErrorCondition[] inTBLErrorConditions, UTCDateTime inOccurredTime, MNTCustomBase inMNTCustomBase)
        {
            // All three names must match: CategoryName to CustomKey2, CounterName to CustomKey3
            // and InstanceName to CustomKey4. An empty condition name matches anything.
            return TBLErrorCondition.Find<TBLErrorCondition_Custom>(inTBLErrorConditions, inOccurredTime, row =>
                TBLErrorCondition.MatchName(row.CategoryName, inMNTCustomBase.CustomKey2) && TBLErrorCondition.MatchName(row.CounterName, inMNTCustomBase.CustomKey3)
                && TBLErrorCondition.MatchName(row.InstanceName, inMNTCustomBase.CustomKey4));
        }

        /// <summary>
        /// 記録のすべての読み取りが条件を満たすか調べます。
        /// </summary>
        public static bool CheckErrorConditionIsGood(TBLErrorCondition_Custom inTBLErrorCondition, MNTCustomBase inMNTCustomBase)
        {
            // Only Value1 of each reading is compared. Every reading must be strictly below the
            // threshold, and an empty array counts as good.
            return Array.TrueForAll(inMNTCustomBase.Readings, item => { MNTCustomBase reading = (MNTCustomBase)item; return reading.Value1 < inTBLErrorCondition.Threshold; });
        }
    }
}
