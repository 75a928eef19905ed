/*
 * Supplies the station's own navigation pieces to NavigationBuilderBase through its Build
 * overrides, each filling one field or property. The overrides depend on each other's results. The
 * left nav map needs the process and view model maps, and the left nav view model needs the left
 * nav map and the top nav bar. The tab control needs the view model map. If they ran out of that
 * order, null would be passed on or dereferenced. Finish then reselects the default top button.
 */
using Belrador.Common.Modules.Navigation.Builder;
using Belrador.Common.Modules.Navigation.LeftNavBar.ViewModels;
using Belrador.Common.Modules.Navigation.TopNavBar.ViewModels;
using Belrador.Common.Modules.TabControl.ViewModels;
using Norlanex.Infrastructure.Enums;
using Norlanex.Infrastructure.Maps;
using Norlanex.Models;
using Norlanex.Models.Core;
using Prism.Events;

namespace Norlanex.Shell
{
    internal sealed class TopNavBarViewModel : TopNavBarViewModelBase<Views>
    {
        internal TopNavBarViewModel(IEventAggregator eventAggregator)
            : base(eventAggregator, TopNavBarMap.Instance)
        {
        }
    }

    internal sealed class LeftNavBarViewModel : LeftNavBarViewModelBase<Views>
    {
        /// <summary>
        /// TopNavBar.Collection is read here, so the top nav bar must be built before this
        /// constructor runs.
        /// </summary>
        internal LeftNavBarViewModel(IEventAggregator eventAggregator, LeftNavBarMap leftNavBarMap, TopNavBarViewModel topNavBar)
            : base(eventAggregator, leftNavBarMap, topNavBar.Collection)
        {
        }
    }

    internal sealed class TabControlViewModel : TabControlViewModelBase<Views>
    {
        internal TabControlViewModel(IEventAggregator eventAggregator, ViewModelMap viewModelMap)
            : base(eventAggregator, TabItemViewMap.Instance, viewModelMap)
        {
        }
    }

    /// <summary>
    /// Builds the station's navigation from its maps, in the order of <see cref="NavigationBuilderBase"/>; the main
    /// window binds to the three view models.
    /// </summary>
    internal sealed class NavigationBuilder : NavigationBuilderBase
    {
        private readonly BootUpParameters _BootUpParameters;
        private readonly Core _Core;
        /// <summary>
        /// These three fields are not readonly because the Build overrides fill them, not the
        /// constructor; they stay null until those overrides run.
        /// </summary>
        private ViewModelMap _ViewModelMap;
        private ProcessMap _ProcessMap;
        private LeftNavBarMap _LeftNavBarMap;

        internal NavigationBuilder(BootUpParameters bootUpParameters, Core core)
        {
            _BootUpParameters = bootUpParameters;
            _Core = core;
        }

        public TopNavBarViewModel TopNavBar { get; private set; }

        public LeftNavBarViewModel LeftNavBar { get; private set; }

        public TabControlViewModel TabControl { get; private set; }

        protected override void BuildTopNavBarViewModel() => TopNavBar = new TopNavBarViewModel(_BootUpParameters.EventAggregator);

        /// <summary>
        /// The view model map gets channel 1's core, CoreCH1, as well as the whole core.
        /// </summary>
        protected override void BuildViewModelMap() => _ViewModelMap = new ViewModelMap(_BootUpParameters, _Core.CoreCH1, _Core);

        protected override void BuildProcessMap() => _ProcessMap = new ProcessMap(_BootUpParameters.EventAggregator, _Core);

        /// <summary>
        /// This needs _ProcessMap and _ViewModelMap already built, or it receives null.
        /// </summary>
        protected override void BuildLeftNavBarMap() => _LeftNavBarMap = new LeftNavBarMap(_ProcessMap, _ViewModelMap);

        protected override void BuildLeftNavBarViewModel() => LeftNavBar = new LeftNavBarViewModel(_BootUpParameters.EventAggregator, _LeftNavBarMap, TopNavBar);

        /// <summary>
        /// This shares the view model map instance used by the left nav map, so both work from the
        /// same view models.
        /// </summary>
        protected override void BuildTabControlViewModel() => TabControl = new TabControlViewModel(_BootUpParameters.EventAggregator, _ViewModelMap);

        /// <summary>
        /// A top button may already be selected when it is built, before the left nav and the tab
        /// control listen, so each button's selection is raised and published again.
        /// </summary>
        protected override void Finish()
        {
            TopNavBar.SelectDefaultSelectedButton();
            TopNavBar.Refresh();
        }
    }
}
