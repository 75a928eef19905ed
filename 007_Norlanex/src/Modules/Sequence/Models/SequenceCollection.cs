using Norlanex.Infrastructure.Enums;
using Norlanex.Infrastructure.Models;
using Norlanex.Modules.Sequence.Models;
using System;
using System.Xml.Serialization;

namespace Norlanex.Modules.Sequence.Models
{
    [Serializable]
    public sealed class SequenceCollection : E1900CollectionBase<SequenceItem>
    {
        public SequenceCollection()
        { }                    

        /// <summary>
        /// Rows are added in ascending enum order, skipping Zero and stopping after Nine.
        /// </summary>
        protected override void BuildEightPositionChannel(Channel channel)
        {
            foreach (ChannelPosition position in Enum.GetValues(typeof(ChannelPosition)))
            {
                // Don't process position zero.
                if (position == ChannelPosition.Zero)
                    continue;

                // Don't process any position greater than 9, it's a 16 position channel.
                if (position > ChannelPosition.Nine)
                    break;

                var item = SequenceItemFactory.CreateDefault(channel, position);

                Add(item);
            }
        } 

        /// <summary>
        /// A single-position channel always uses position One, the same row the pressure helper
        /// updates.
        /// </summary>
        protected override void BuildSinglePositionChannel(Channel channel)
        {
            var item = SequenceItemFactory.CreateDefault(channel, ChannelPosition.One);
            
            Add(item);
        }

        /// <summary>
        /// Adds a row for every ChannelPosition except Zero, so the row count follows the enum.
        /// </summary>
        protected override void BuildSixteenPositionChannel(Channel channel)
        {
            foreach (ChannelPosition position in Enum.GetValues(typeof(ChannelPosition)))
            {
                // Don't process position zero.
                if (position == ChannelPosition.Zero)
                    continue;
               
                var item = SequenceItemFactory.CreateDefault(channel, position);

                Add(item);
            }
        }       
    }
}
