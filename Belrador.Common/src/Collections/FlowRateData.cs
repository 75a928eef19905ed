/*
 * Plain data record for one flow-rate run: a DAC byte, start and end times, duration, volume
 * against its setpoint, flow rates, and initial and final reservoir and system values, with no
 * logic.
 */
using System;
using System.Collections.Concurrent;

namespace Belrador.Common.Collections
{
    public class FlowRateData
    {

        public FlowRateData()
        {

        }
        public byte DAC { get; set; }
        public DateTime Start { get; set; }
        public DateTime End { get; set; }
        /// <summary>
        /// TotalMinutes is stored on its own and is not derived from Start and End, so whoever
        /// fills the record must keep them consistent.
        /// </summary>
        public double TotalMinutes { get; set; }
        public double Volume { get; set; }
        public double VolumeSetpoint { get; set; }
        public double FlowRate { get; set; }
        public double AverageFlowRate { get; set; }
        public double ReservoirInitial { get; set; }
        public double ReservoirFinal { get; set; }
        public double SystemInitial { get; set; }
        public double SystemFinal { get; set; }
    }
}
