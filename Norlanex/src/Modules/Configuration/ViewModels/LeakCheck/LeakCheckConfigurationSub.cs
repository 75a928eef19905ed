/*
 * Read-only leak-check settings served from a subscribed data model and exposed through
 * ILeakCheckConfiguration; every property simply reads DataModel. ConfigurationSub creates one
 * instance and forwards its change notices without a prefix.
 */
using Norlanex.Infrastructure.Events;
using Norlanex.Modules.Configuration.Models.LeakCheck;
using Belrador.MVVM.ViewModels.Base;
using Prism.Events;

namespace Norlanex.Modules.Configuration.ViewModels.LeakCheck
{
    public sealed class LeakCheckConfigurationSub
        : DataModelSubscriber<Modules.Configuration.Models.LeakCheck.LeakCheckConfiguration, LeakCheckConfigurationChangedEvent, LeakCheckConfigurationChangedEventArgs, object>, ILeakCheckConfiguration
    {
        #region --- Constructors ---

        /// <summary>
        /// Passes no event aggregator and no initial model to the base.
        /// </summary>
        public LeakCheckConfigurationSub()
        {
        }

        /// <summary>
        /// Starts without initial values, with the base command wrapper enabled.
        /// </summary>
        internal LeakCheckConfigurationSub(IEventAggregator eventAggregator)
            : base(eventAggregator, enableDataModelCommandWrapper: true)
        {
        }

        /// <summary>
        /// leakCheckConfiguration is wrapped in a new LeakCheckConfiguration model, which is handed
        /// to the base with the command wrapper enabled.
        /// </summary>
        internal LeakCheckConfigurationSub(IEventAggregator eventAggregator, ILeakCheckConfiguration leakCheckConfiguration)
            : base(eventAggregator, new Modules.Configuration.Models.LeakCheck.LeakCheckConfiguration(leakCheckConfiguration), true)
        {
        }

        #endregion

        #region --- Properties ---

        public double LeakCheckDurationMinutes
        {
            get { return DataModel.LeakCheckDurationMinutes; }
        }

        public double MaxLeakRatePsidPerMinute
        {
            get { return DataModel.MaxLeakRatePsidPerMinute; }
        }

        public double MaxLeakStartPsia
        {
            get { return DataModel.MaxLeakStartPsia; }
        }

        public bool RetryFailedLeakChecks
        {
            get { return DataModel.RetryFailedLeakChecks; }
        }

        public bool UseStepByStepGuide
        {
            get { return DataModel.UseStepByStepGuide; }
        }

        #endregion
    }
}
