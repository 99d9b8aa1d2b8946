/*
 * Holds one VirtualMemory error condition; its four-item row goes unchanged and in order to the
 * TBLErrorCondition constructor.
 */
namespace lorrevia.com.UCS.Central
{
    /// <summary>
    /// VirtualMemoryの異常条件の行 "Instance","StartTime","EndTime","Threshold"
    /// </summary>
    public class TBLErrorCondition_VirtualMemory : TBLErrorCondition
    {
        internal TBLErrorCondition_VirtualMemory(string[] inItems)
            : base(inItems[0], inItems[1], inItems[2], inItems[3])
        {
        }
    }
}
