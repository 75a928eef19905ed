using Norlanex.Infrastructure.Enums;
using Norlanex.Infrastructure.Interfaces;

namespace Norlanex.Infrastructure.Extensions
{
    internal static class IComportsExtensions
    {
        /// <summary>
        /// Gets the flow professor comport.
        /// </summary>
        /// <param name="comports">The comports.</param>
        /// <param name="channel">The channel.</param>
        internal static byte GetFlowProfessorComport(this IComports comports, Channel channel)
        {
            switch (channel)
            {
                case Channel.One:
                    return comports.FP1Comport;
                case Channel.Two:
                    return comports.FP2Comport;
                default:
                    // Zero is returned for an unknown channel, so callers cannot tell it from a
                    // stored port number of 0.
                    return 0;
            }
        }

        /// <summary>
        /// Gets the IMS comport.
        /// </summary>
        /// <param name="comports">The comports.</param>
        /// <param name="channel">The channel.</param>
        internal static byte GetIMSComport(this IComports comports, Channel channel)
        {
            switch (channel)
            {
                case Channel.One:
                    return comports.IMS1Comport;
                case Channel.Two:
                    return comports.IMS2Comport;
                default:
                    // As above, 0 stands for an unknown channel.
                    return 0;
            }
        }
    }
}
