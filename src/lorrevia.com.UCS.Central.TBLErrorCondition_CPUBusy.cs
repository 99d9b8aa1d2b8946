/*
 * Builds a CPU condition row from four CSV columns, passing them in order to the base constructor
 * for parsing.
 */
namespace lorrevia.com.UCS.Central
{
    /// <summary>
    /// CPUBusyの異常条件の行 "Instance","StartTime","EndTime","Threshold"
    /// </summary>
    public class TBLErrorCondition_CPUBusy : TBLErrorCondition
    {
        internal TBLErrorCondition_CPUBusy(string[] inItems)
            : base(inItems[0], inItems[1], inItems[2], inItems[3])
        {
        }
    }
}
