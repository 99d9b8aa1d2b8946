/*
 * Picks the virtual-memory condition row and checks each reading's available share of the commit
 * limit.
 */
using System;
using lorrevia.com.Bridge.Common;
using lorrevia.com.UCS.Monitor;

namespace lorrevia.com.UCS.Central
{
    /// <summary>
    /// 仮想メモリの異常条件：コミット上限に対する空き率（%）がしきい値未満なら異常
    /// </summary>
    public static class ErrorCondition_VirtualMemory
    {
        /// <summary>
        /// 記録と日時に合う最初の条件を返します（なければnull）。
        /// </summary>
        public static TBLErrorCondition_VirtualMemory GetErrorCondition(TBLErrorCondition[] inTBLErrorConditions, UTCDateTime inOccurredTime, MNTVirtualMemory inMNTVirtualMemory)
        {
            // Compared against the fixed name "VirtualMemory", so only rows with that InstanceName
            // (ignoring case) or an empty one apply.
            return TBLErrorCondition.Find<TBLErrorCondition_VirtualMemory>(inTBLErrorConditions, inOccurredTime, row => TBLErrorCondition.MatchName(row.InstanceName, "VirtualMemory"));
        }

        /// <summary>
        /// 記録のすべての読み取りが条件を満たすか調べます。
        /// </summary>
        public static bool CheckErrorConditionIsGood(TBLErrorCondition_VirtualMemory inTBLErrorCondition, MNTVirtualMemory inMNTVirtualMemory)
        {
            // Percent is AvailableBytes * 100.0 / CommitLimit: 3 of 12 is 25, which passes a
            // threshold of 20 and fails one of 30. A zero limit counts as good.
            return Array.TrueForAll(inMNTVirtualMemory.Readings, item => { MNTVirtualMemory reading = (MNTVirtualMemory)item; return reading.CommitLimit == 0 || reading.AvailableBytes * 100.0 / reading.CommitLimit >= inTBLErrorCondition.Threshold; });
        }
    }
}
