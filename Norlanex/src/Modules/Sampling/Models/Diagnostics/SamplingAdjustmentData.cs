/*
 * Mutable record of one sampling adjustment: the flow rate and step position read at that point,
 * the target, and the step move recorded with it, plus an optional flow monitor snapshot. It is
 * filled through property setters and rendered either as a multi-line report by ToString or as a
 * one-line summary. PercentOfDurationToAdjustHelper and MotorStallDetector find the latest record
 * by the highest Id, and MotorStallDetector finds the previous one by Id minus one, so Ids need to
 * rise by one per adjustment.
 */
using BelradorFP.Enums;
using Norlanex.Modules.Sampling.Models.FlowMonitor;
using System;
using System.Text;
namespace Norlanex.Modules.Sampling.Models.Diagnostics
{
    internal sealed class SamplingAdjustmentData
    {
        #region Constructors
            internal SamplingAdjustmentData() { }
        #endregion
        #region Properties
            internal bool CanLogFlowRate { get; set; }
            internal double CurrentFlowRate { get; set; }
            internal int CurrentPosition { get; set; }
            internal DateTime EndTime { get; set; }
            internal FlowRateMonitorData FlowRateMonitorData { get; set; }
            internal int Id { get; set; }
           internal DateTime StartTime { get; set; }
            internal double TargetFlowRate { get; set; }
           internal int StepsToMove { get; set; }
           internal CS1200SpinDirections DirectionMoved { get; set; }
        #endregion

        #region Methods
            public override string ToString()
            {
                var detail = new StringBuilder();
                detail.AppendLine(string.Format("Sampling Adjustment #{0}", Id.ToString()));
                detail.AppendLine("====================================================================================");
                detail.AppendLine(string.Format("Start Time: {0}", StartTime.ToString()));
                detail.AppendLine(string.Format("End Time: {0}", EndTime.ToString()));
                // Duration is EndTime minus StartTime, so an unset EndTime (DateTime.MinValue)
                // gives a large negative value; a 3.5 second adjustment prints as 3.50.
                detail.AppendLine(string.Format("Total Duration Secs: {0}", (EndTime - StartTime).TotalSeconds.ToString("N2")));
                detail.AppendLine();
                detail.AppendLine(string.Format("Current Position: {0}", CurrentPosition.ToString()));
                detail.AppendLine(string.Format("Steps to move: {0}", StepsToMove.ToString()));
                detail.AppendLine(string.Format("Direction: {0}", DirectionMoved.ToString()));
                detail.AppendLine(string.Format("Current Flow Rate: {0} cc/min", CurrentFlowRate.ToString("N3")));
                detail.AppendLine(string.Format("Target Flow Rate: {0} cc/min", TargetFlowRate.ToString("N3")));
                detail.AppendLine(string.Format("Can Log Flow Rates? {0}", CanLogFlowRate.ToString()));
                // The monitor block is skipped when no snapshot was attached.
                if (FlowRateMonitorData != null) detail.AppendLine(FlowRateMonitorData.ToString());
                detail.AppendLine();
                return detail.ToString();
            }
           public string GetQuickSummary()
           {
               // Uses EndTime as the time of the adjustment; both flow rates are printed with
               // three decimals in the current culture.
               return string.Format("#{0} - At {1} Pos. {2} Move {3} steps {4} Current {5} cc/min Target {6} cc/min",
                   Id.ToString(),
                   EndTime.ToString(),
                   CurrentPosition.ToString(),
                   StepsToMove.ToString(),
                   DirectionMoved.ToString(),
                   CurrentFlowRate.ToString("N3"),
                   TargetFlowRate.ToString("N3"));
           }
        #endregion
    }
}
