/*
 * Rebuilds a collection from a configuration. InitializeItems clears the collection, then adds
 * channel 1's items followed by channel 2's, so the item order follows channel order. For each
 * enabled channel, the number of positions picks which abstract builder a subclass supplies.
 */
using Belrador.MVVM.Models.Base;
using Norlanex.Infrastructure.Enums;
using Norlanex.Modules.Configuration.Models;
using Norlanex.Modules.Configuration.Models.Channel;

namespace Norlanex.Infrastructure.Models
{

  public abstract class E1900CollectionBase<TItemModel> : CollectionBase<TItemModel> where TItemModel : new()
  {
    #region Assembly Methods

    internal virtual void InitializeItems(IConfiguration configuration)
    {
      // Clearing first lets repeated initialization replace the items instead of duplicating them.
      Clear();

      AddChannelItems(configuration.Channel1Configuration);
      AddChannelItems(configuration.Channel2Configuration);
    }

    protected virtual void AddChannelItems(IChannelConfiguration channelConfig)
    {
      // A disabled channel adds no items at all.
      if (!channelConfig.IsEnabled) return;

      switch (channelConfig.NumberOfPositions)
      {
        case NumberOfPositions.One:
          BuildSinglePositionChannel(channelConfig.Channel);
          break;
        case NumberOfPositions.Eight:
          BuildEightPositionChannel(channelConfig.Channel);
          break;
        case NumberOfPositions.Sixteen:
          BuildSixteenPositionChannel(channelConfig.Channel);
          break;
        // An unrecognised number of positions is built as a single-position channel.
        default:
          BuildSinglePositionChannel(channelConfig.Channel);
          break;
      }
    }

    #endregion Assembly Methods

    #region Protected Methods

    protected abstract void BuildEightPositionChannel(Channel channel);

    protected abstract void BuildSinglePositionChannel(Channel channel);

    protected abstract void BuildSixteenPositionChannel(Channel channel);
    #endregion Protected Methods
  }
}
