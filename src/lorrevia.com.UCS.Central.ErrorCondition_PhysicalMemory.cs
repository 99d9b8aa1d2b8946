/*
 * Picks the physical-memory condition row and checks that each reading keeps enough available
 * memory.
 */
using System;
using lorrevia.com.Bridge.Common;
using lorrevia.com.UCS.Monitor;

namespace lorrevia.com.UCS.Central
{
    /// <summary>
    /// 物理メモリの異常条件：空き率（%）がしきい値未満なら異常
    /// </summary>
    public static class ErrorCondition_PhysicalMemory
    {
        /// <summary>
        /// 記録と日時に合う最初の条件を返します（なければnull）。
        /// </summary>
        public static TBLErrorCondition_PhysicalMemory GetErrorCondition(TBLErrorCondition[] inTBLErrorConditions, UTCDateTime inOccurredTime, MNTPhysicalMemory inMNTPhysicalMemory)
        {
            // A fixed name is used rather than a field of the record, so only rows whose
            // InstanceName is empty or equals "PhysicalMemory" (ignoring case) apply.
            return TBLErrorCondition.Find<TBLErrorCondition_PhysicalMemory>(inTBLErrorConditions, inOccurredTime, row => TBLErrorCondition.MatchName(row.InstanceName, "PhysicalMemory"));
        }

        /// <summary>
        /// 記録のすべての読み取りが条件を満たすか調べます。
        /// </summary>
        public static bool CheckErrorConditionIsGood(TBLErrorCondition_PhysicalMemory inTBLErrorCondition, MNTPhysicalMemory inMNTPhysicalMemory)
        {
            // Available percent is AvailableBytes * 100.0 / TotalBytes and must reach the
            // threshold. A zero total counts as good, avoiding a division by zero.
            return Array.TrueForAll(inMNTPhysicalMemory.Readings, item => { MNTPhysicalMemory reading = (MNTPhysicalMemory)item; return reading.TotalBytes == 0 || reading.AvailableBytes * 100.0 / reading.TotalBytes >= inTBLErrorCondition.Threshold; });
        }
    }
}
