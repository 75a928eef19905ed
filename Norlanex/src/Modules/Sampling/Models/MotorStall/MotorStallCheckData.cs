/*
 * Holds the values recorded for one motor stall check and renders them as a readable text block.
 * Each check stores the flow rates and step positions before and after a move, whether the check
 * could run and what it found, and free-form detail lines. ToString appends the detail lines in
 * insertion order.
 */
using BelradorFP.Enums;
using System;
using System.Collections.Generic;
using System.Text;

namespace Norlanex.Modules.Sampling.Models.MotorStall
{
    internal sealed class MotorStallCheckData
    {
        #region Internal Properties

        internal int Id { get; set; }
        internal bool IsMotorStalled { get; set; }
        internal double PreviousFlowRate { get; set; }
        internal double CurrentFlowRate { get; set; }
        internal int PreviousStepPosition { get; set; }
        internal int CurrentStepPosition { get; set; }
        internal int StepsMoved { get; set; }
        internal bool CanCheckForMotorStall { get; set; }
        internal CS1200SpinDirections DirectionMoved { get; set; }
        internal DateTime CheckTime { get; set; }
        /// <summary>
        /// Get-only and created with the object, so callers add detail lines rather than replace
        /// the list, and ToString never meets a null list.
        /// </summary>
        internal List<string> MotorStallCheckDetails { get; } = new List<string>();
        internal double FlowPercentDelta { get; set; }

        #endregion Internal Properties

        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();

            sb.AppendLine();
            sb.AppendLine($"Motor Stall Check #{Id.ToString()} at {CheckTime.ToString()}");
            sb.AppendLine("============================================================");
            sb.AppendLine($"Can check for motor stall? {CanCheckForMotorStall.ToString()}");
            sb.AppendLine($"Motor Stall Detected? {IsMotorStalled.ToString()}");
            // P2 multiplies by 100, so the delta is stored as a fraction: 0.125 prints as 12.50 %,
            // with spacing and separators following the current culture.
            sb.AppendLine($"Flow Rate Delta: {FlowPercentDelta.ToString("P2")}");
            sb.AppendLine($"Previous Flow Rate: {PreviousFlowRate.ToString("N3")} cc/min");
            sb.AppendLine($"Current Flow Rate: {CurrentFlowRate.ToString("N3")} cc/min");
            sb.AppendLine($"Previous step position: {PreviousStepPosition.ToString()}");
            sb.AppendLine($"Current step position: {CurrentStepPosition.ToString()}");
            sb.AppendLine($"Steps Moved: {StepsMoved.ToString()}");
            sb.AppendLine($"Direction Moved: {DirectionMoved.ToString()}");
            sb.AppendLine("Motor Stall Check Details");
            MotorStallCheckDetails.ForEach(q =>
            {
                sb.AppendLine(q);
            });
            sb.AppendLine("============================================================");

            return sb.ToString();
        }
    }
}
