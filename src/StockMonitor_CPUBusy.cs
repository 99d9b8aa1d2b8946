/*
 * A stock monitor for CPU busy samples. Its three interval values come straight from
 * INICPUBusyWatch, and each instance is named after its CPU. SetWatcherStatus marks a sample good
 * or bad against an error condition, looking at node-level conditions first and owner-level
 * conditions second.
 */
using lorrevia.com.Bridge.Common;
using lorrevia.com.UCS.Common;
using lorrevia.com.UCS.Monitor;
using lorrevia.com.UCS.Central;


namespace lorrevia.com.UCS.Watch
{
    #region StockMonitors
    public class StockMonitor_CPUBusy : StockMonitorBase
    {
        public StockMonitor_CPUBusy(WTCBase inWTCBase, MNTBase_WithStatus inMNTBase) : base(inWTCBase, inMNTBase) { }
        public override int WriteMonitorIntervalSeconds
        {
            get
            {
                return INICPUBusyWatch.WriteMonitorIntervalSeconds;
            }
        }
        public override int WriteMonitorIntervalSeconds_Short
        {
            get
            {
                return INICPUBusyWatch.WriteMonitorIntervalSeconds_Short;
            }
        }
        public override int WriteMonitorShortIntervalOutputNumber
        {
            get
            {
                return INICPUBusyWatch.WriteMonitorShortIntervalOutputNumber;
            }
        }
        /// <summary>
        /// The cast requires an MNTCPUBusy, and any other monitor type throws InvalidCastException.
        /// A CPUName of "0" gives "CPU[0]".
        /// </summary>
        public override string GetInstanceName(MNTBase_WithStatus inMNTBase)
        {
            var vItem = (MNTCPUBusy)inMNTBase;
            return "CPU[" + vItem.CPUName + "]";
        }
        /// <summary>
        /// A sample with no matching error condition counts as good. Otherwise
        /// CheckErrorConditionIsGood decides, using the condition found and the same sample.
        /// </summary>
        public override void SetWatcherStatus(MNTBase_WithStatus inMNTBase)
        {
            var vMNTCPUBusy = (MNTCPUBusy)inMNTBase;

            TBLErrorCondition_CPUBusy vTBLErrorCondition_CPUBusy = doGetTBLErrorCondition_CPUBusy(vMNTCPUBusy);
            if (vTBLErrorCondition_CPUBusy == null)
            {
                inMNTBase.WatcherStatusIsGood = true;
                return;
            }

            inMNTBase.WatcherStatusIsGood = ErrorCondition_CPUBusy.CheckErrorConditionIsGood(vTBLErrorCondition_CPUBusy, vMNTCPUBusy);
        }
        /// <summary>
        /// Both lookups pass the sample's OccurredTime. The owner-level list is searched only when
        /// the node-level search returns null, so a matching node condition overrides any owner
        /// condition. Null comes back when neither list matches.
        /// </summary>
        private TBLErrorCondition_CPUBusy doGetTBLErrorCondition_CPUBusy(MNTCPUBusy inMNTCPUBusy)
        {
            //  First, search by entity name
            TBLErrorCondition_CPUBusy vTBLErrorCondition;
            var vErrorConditions_Node = INIDefineUp.TBLErrorConditions_Node_CPUBusy;
            vTBLErrorCondition = ErrorCondition_CPUBusy.GetErrorCondition(vErrorConditions_Node, inMNTCPUBusy.OccurredTime, inMNTCPUBusy);
            if (vTBLErrorCondition != null)
            {
                return vTBLErrorCondition;
            }

            //  Second, search for domain names
            var vErrorConditions_Owner = INIDefineUp.TBLErrorConditions_Owner_CPUBusy;
            return ErrorCondition_CPUBusy.GetErrorCondition(vErrorConditions_Owner, inMNTCPUBusy.OccurredTime, inMNTCPUBusy);
        }
    }
    #endregion StockMonitors
}
