/*
 * Picks the disk-space condition row for a drive and checks that each reading keeps enough free
 * space.
 */
using System;
using lorrevia.com.Bridge.Common;
using lorrevia.com.UCS.Monitor;

namespace lorrevia.com.UCS.Central
{
    /// <summary>
    /// ディスク空き容量の異常条件：空き率（%）がしきい値未満なら異常
    /// </summary>
    public static class ErrorCondition_DiskSpace
    {
        /// <summary>
        /// 記録と日時に合う最初の条件を返します（なければnull）。
        /// </summary>
        public static TBLErrorCondition_DiskSpace GetErrorCondition(TBLErrorCondition[] inTBLErrorConditions, UTCDateTime inOccurredTime, MNTDiskSpace inMNTDiskSpace)
        {
            return TBLErrorCondition.Find<TBLErrorCondition_DiskSpace>(inTBLErrorConditions, inOccurredTime, row => TBLErrorCondition.MatchName(row.InstanceName, inMNTDiskSpace.DriveName));
        }

        /// <summary>
        /// 記録のすべての読み取りが条件を満たすか調べます。
        /// </summary>
        public static bool CheckErrorConditionIsGood(TBLErrorCondition_DiskSpace inTBLErrorCondition, MNTDiskSpace inMNTDiskSpace)
        {
            // Free percent is FreeBytes * 100.0 / TotalBytes in floating point: 20 free of 200 is
            // 10, which fails a threshold of 15 but passes a threshold of 10. A zero total counts
            // as good instead of yielding NaN.
            return Array.TrueForAll(inMNTDiskSpace.Readings, item => { MNTDiskSpace reading = (MNTDiskSpace)item; return reading.TotalBytes == 0 || reading.FreeBytes * 100.0 / reading.TotalBytes >= inTBLErrorCondition.Threshold; });
        }
    }
}
