/*
 * Builds a new sequence row by applying SetDefaultValues first and then setting channel and
 * position, so any defaults for those two are replaced.
 */
using Norlanex.Infrastructure.Enums;
using Belrador.Common.Modules.Sequence.Models;
using Belrador.Common.Modules.Sequence.Enums;

namespace Norlanex.Modules.Sequence.Models
{
    public static class SequenceItemFactory
    {
        public static SequenceItem CreateDefault(Channel channel, ChannelPosition position)
        {
            var model = new SequenceItem();
            model.SetDefaultValues();
            model.Channel = channel;
            model.Position = position;
            return model;
        }               
    }
}
