/*
 * Holds one DiskBusy error condition; its four-item row goes unchanged and in order to the
 * TBLErrorCondition constructor.
 */
namespace lorrevia.com.UCS.Central
{
    /// <summary>
    /// DiskBusyの異常条件の行 "Instance","StartTime","EndTime","Threshold"
    /// </summary>
    public class TBLErrorCondition_DiskBusy : TBLErrorCondition
    {
        internal TBLErrorCondition_DiskBusy(string[] inItems)
            : base(inItems[0], inItems[1], inItems[2], inItems[3])
        {
        }
    }
}
