/*
 * Plain property bag for a canister's state: timing, flow rate, position, pressure and valve type,
 * with start and end times nullable.
 */
using System;

namespace ZenoLogger.Models
{
    public sealed class CanisterStatusParameters
    {
        #region Properties

        public double DurationMinutes { get; set; }

        public DateTime? EndTime { get; set; }

        public string FlowRate { get; set; }

        public string Position { get; set; }

        public double Pressure { get; set; }

        public DateTime? StartTime { get; set; }

        public bool UsesRotaryValve { get; set; }

        #endregion Properties
    }
}
