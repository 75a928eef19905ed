/*
 * Maps a Channel value to the matching per-channel hardware held on an Instrument: the flow
 * professor or the rotary valve controller. Both methods follow the same pattern, so callers can
 * pick a device by channel without branching themselves.
 */
using Norlanex.Infrastructure.Enums;
using Norlanex.Models.Instruments;
using Belrador.IMS.Valves.Interfaces;

namespace Norlanex.Infrastructure.Extensions
{
    internal static class InstrumentExtensions
    {
        /// <summary>
        /// Gets the flow professor.
        /// </summary>
        /// <param name="instrument">The instrument.</param>
        /// <param name="channel">The channel.</param>
        internal static E1900FlowProfessor GetFlowProfessor(this Instrument instrument, Channel channel)
        {
            switch (channel)
            {
                case Channel.One:
                    return instrument.FlowProfessor1;
                case Channel.Two:
                    return instrument.FlowProfessor2;
                // Only channels One and Two have a device. Any other channel gives null, so
                // callers must check the result before using it.
                default:
                    return null;
            }
        }

        /// <summary>
        /// Gets the rotary valve controller.
        /// </summary>
        /// <param name="instrument">The instrument.</param>
        /// <param name="channel">The channel.</param>
        internal static IRotaryValveController GetRotaryValveController(this Instrument instrument, Channel channel)
        {
            switch (channel)
            {
                case Channel.One:
                    return instrument.CH1RotaryValve;
                case Channel.Two:
                    return instrument.CH2RotaryValve;
                // Channel One maps to CH1RotaryValve and Two to CH2RotaryValve. Any other value
                // gives null.
                default:
                    return null;
            }
        }
    }
}
