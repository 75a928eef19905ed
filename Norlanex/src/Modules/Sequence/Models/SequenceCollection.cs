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
        /// Rows are added in ascending enum order, skipping None and stopping after Eight.
        /// </summary>
        protected override void BuildEightPositionChannel(Channel channel)
        {
            foreach (ChannelPosition position in Enum.GetValues(typeof(ChannelPosition)))
            {
                // Don't process position zero.
                if (position == ChannelPosition.None)
                    continue;

                // Don't process any position greater than 8, it's a 16 position channel.
                if (position > ChannelPosition.Eight)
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
        /// Adds a row for every ChannelPosition except None, so the row count follows the enum.
        /// </summary>
        protected override void BuildSixteenPositionChannel(Channel channel)
        {
            foreach (ChannelPosition position in Enum.GetValues(typeof(ChannelPosition)))
            {
                // Don't process position zero.
                if (position == ChannelPosition.None)
                    continue;
               
                var item = SequenceItemFactory.CreateDefault(channel, position);

                Add(item);
            }
        }       
    }
}
