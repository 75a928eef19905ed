/*
 * Builds StepLogItems. CreateDefault sets the channel before applying the item's default values,
 * and CreateEmpty returns an item with every field at its type default.
 */
using Norlanex.Infrastructure.Enums;

namespace Norlanex.Modules.StepLog.Models
{
    internal static class StepLogItemFactory
    {
        #region Methods

        internal static StepLogItem CreateDefault(Channel channel)
        {
            StepLogItem sli = new StepLogItem() { Channel = channel };

            sli.SetDefaultValues();
            return sli;
        }

        internal static StepLogItem CreateEmpty()
        {
            return new StepLogItem();
        }

        #endregion Methods
    }
}
