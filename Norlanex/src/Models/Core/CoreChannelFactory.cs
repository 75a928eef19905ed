/*
 * Builds a CoreChannel for one channel by first deriving that channel's parameter set from the
 * boot-up parameters.
 */
using Norlanex.Infrastructure.Enums;
using Norlanex.Infrastructure.Extensions;

namespace Norlanex.Models.Core
{
  internal static class CoreChannelFactory
    {
        internal static CoreChannel Create(BootUpParameters parameters, Channel channel)
        {
            return new CoreChannel(CoreChannelParametersFactory.Create(parameters, channel));
        }
    }
}
