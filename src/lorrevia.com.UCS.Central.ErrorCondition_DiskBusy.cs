/*
 * Picks the disk-busy condition row for a drive and checks the record's readings against it.
 */
using System;
using lorrevia.com.Bridge.Common;
using lorrevia.com.UCS.Monitor;

namespace lorrevia.com.UCS.Central
{
    /// <summary>
    /// ディスクビジー率の異常条件：ビジー率がしきい値以上なら異常
    /// </summary>
    public static class ErrorCondition_DiskBusy
    {
        /// <summary>
        /// 記録と日時に合う最初の条件を返します（なければnull）。
        /// </summary>
        public static TBLErrorCondition_DiskBusy GetErrorCondition(TBLErrorCondition[] inTBLErrorConditions, UTCDateTime inOccurredTime, MNTDiskBusy inMNTDiskBusy)
        {
            // Compares the row's InstanceName with DriveName, ignoring case; an empty name covers
            // every drive.
            return TBLErrorCondition.Find<TBLErrorCondition_DiskBusy>(inTBLErrorConditions, inOccurredTime, row => TBLErrorCondition.MatchName(row.InstanceName, inMNTDiskBusy.DriveName));
        }

        /// <summary>
        /// 記録のすべての読み取りが条件を満たすか調べます。
        /// </summary>
        public static bool CheckErrorConditionIsGood(TBLErrorCondition_DiskBusy inTBLErrorCondition, MNTDiskBusy inMNTDiskBusy)
        {
            // A reading equal to the threshold already fails, since the test is strictly
            // less-than; having no readings at all counts as good.
            return Array.TrueForAll(inMNTDiskBusy.Readings, item => { MNTDiskBusy reading = (MNTDiskBusy)item; return reading.Value < inTBLErrorCondition.Threshold; });
        }
    }
}
