/*
 * Publishes the leak-check configuration model through the event aggregator with no channel key.
 * Its constructor only turns on property-changed rebroadcast, and no hide-behaviour values are
 * sent.
 */
using Norlanex.Infrastructure.Events;
using Norlanex.Modules.Configuration.Models.LeakCheck;
using Belrador.MVVM.Models.Base;
using Belrador.MVVM.ViewModels.Base;
using Prism.Events;

namespace Norlanex.Modules.Configuration.ViewModels.LeakCheck
{
    public sealed class LeakCheckConfigurationPub
        : DataModelPublisher<Modules.Configuration.Models.LeakCheck.LeakCheckConfiguration, LeakCheckConfigurationChangedEvent, LeakCheckConfigurationChangedEventArgs, object>
    {
        #region --- Constructors ---

        public LeakCheckConfigurationPub(IEventAggregator eventAggregator)
            : base(eventAggregator)
        {
            EnableOnPropertyChangedRebroadcast();
        }

        #endregion

    }
}
