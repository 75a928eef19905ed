/*
 * Plain state holder for tracking flow rate increases; FlowRateDeltas is null until assigned, and
 * a null PreviousFlowRate marks that no earlier reading is stored.
 */
using System.Collections.Generic;

namespace Norlanex.Modules.Sampling.Models.FlowMonitor
{
    internal sealed class FlowRateIncreaseTrackerData
    {
        #region Properties

        internal double ExpectedIncreaseRate { get; set; }
        internal List<double> FlowRateDeltas { get; set; }
        internal double? PreviousFlowRate { get; set; }
        internal bool IsIncreasing { get; set; }

        internal double TargetFlowRate { get; set; }
        #endregion
    }
}
