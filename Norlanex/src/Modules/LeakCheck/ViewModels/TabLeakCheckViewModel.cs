/*
 * Backs the leak check tab by pairing the leak check view model it is handed with a new leak check
 * configuration view model built on the same event aggregator, and both are set once at
 * construction.
 */
using Belrador.MVVM.ViewModels.Base;
using Norlanex.Modules.Configuration.ViewModels.LeakCheck;
using Prism.Events;

namespace Norlanex.Modules.LeakCheck.ViewModels
{
    public sealed class TabLeakCheckViewModel : BelradorViewModelBase
    {
        #region Constructors

        internal TabLeakCheckViewModel(IEventAggregator eventAggregator
                                    , LeakCheckViewModel leakCheckViewModel) : base(eventAggregator)
        {
            this.LeakCheckViewModel = leakCheckViewModel;

            this.LeakCheckConfiguration = new LeakCheckConfigurationSub(eventAggregator);
        }

        #endregion

        #region Properties

        public LeakCheckViewModel LeakCheckViewModel { get; private set; }

        public LeakCheckConfigurationSub LeakCheckConfiguration { get; private set; }

        #endregion
    }
}
