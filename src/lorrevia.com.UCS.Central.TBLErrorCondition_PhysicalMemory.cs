/*
 * Holds one PhysicalMemory error condition; its four-item row goes unchanged and in order to the
 * TBLErrorCondition constructor, nothing more.
 */
namespace lorrevia.com.UCS.Central
{
    /// <summary>
    /// PhysicalMemoryの異常条件の行 "Instance","StartTime","EndTime","Threshold"
    /// </summary>
    public class TBLErrorCondition_PhysicalMemory : TBLErrorCondition
    {
        internal TBLErrorCondition_PhysicalMemory(string[] inItems)
            : base(inItems[0], inItems[1], inItems[2], inItems[3])
        {
        }
    }
}
