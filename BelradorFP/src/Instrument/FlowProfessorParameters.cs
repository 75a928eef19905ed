using Prism.Events;

namespace BelradorFP.Instrument
{
    /// <summary>
    /// Settings of one Flow Professor board. A Comport of 0 leaves the board disabled.
    /// </summary>
    public class FlowProfessorParameters
    {
        public IEventAggregator EventAggregator { get; set; }

        /// <summary>
        /// The channel (1 or 2); it is the filter of the board's communication event.
        /// </summary>
        public byte DeviceId { get; set; }

        public byte Comport { get; set; }

        public int CommunicationIntervalMS { get; set; }

        public double InitialAtmospherePsia { get; set; }

        public int InitialGain { get; set; }

        public int InitialZero { get; set; }

        public string LogDirectory { get; set; }
    }
}
