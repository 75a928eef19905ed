/*
 * Reads and sets whether a channel is active through the instrument's binary outputs, which the
 * constructor captures once. A Channel value is translated to the CH1 or CH2 property.
 */
using Norlanex.Infrastructure.Enums;
using Norlanex.Models.Instruments;

namespace Norlanex.Infrastructure.Models
{
  internal sealed class ChannelActiveVoltageOutput
  {
    private readonly BinaryOuts _BinaryOuts;

    internal ChannelActiveVoltageOutput(Instrument1900 instrument)
    {
      _BinaryOuts = instrument.BinaryOuts;
    }

    internal bool GetIsChannelActive(Channel channel)
    {
      switch (channel)
      {
        case Channel.One:
          return _BinaryOuts.CH1ActiveOut;
        case Channel.Two:
          return _BinaryOuts.CH2ActiveOut;
        // A channel other than One or Two reads channel 1's state.
        default:
          return _BinaryOuts.CH1ActiveOut;
      }
    }

    internal void SetIsChannelActive(Channel channel, bool isActive)
    {
      switch (channel)
      {
        case Channel.One:
          _BinaryOuts.CH1ActiveOut = isActive;
          break;
        case Channel.Two:
          _BinaryOuts.CH2ActiveOut = isActive;
          break;
        // The fallback writes to channel 1, matching the getter's fallback.
        default:
          _BinaryOuts.CH1ActiveOut = isActive;
          break;
      }
    }

  }
}
