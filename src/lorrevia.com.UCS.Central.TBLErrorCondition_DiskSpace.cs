/*
 * Holds one DiskSpace error condition; its four-item row goes unchanged and in order to the
 * TBLErrorCondition constructor.
 */
namespace lorrevia.com.UCS.Central
{
    /// <summary>
    /// DiskSpaceの異常条件の行 "Instance","StartTime","EndTime","Threshold"
    /// </summary>
    public class TBLErrorCondition_DiskSpace : TBLErrorCondition
    {
        internal TBLErrorCondition_DiskSpace(string[] inItems)
            : base(inItems[0], inItems[1], inItems[2], inItems[3])
        {
        }
    }
}
