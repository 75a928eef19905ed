/*
 * Pairs the overall configuration view model with a channel view model for the flow professor's
 * channel. The channel's configuration is looked up by flowProfessor.Channel and passed, along
 * with the same aggregator and flow professor, to a new ChannelConfigurationViewModel.
 */
using Belrador.MVVM.ViewModels.Base;
using Prism.Events;
using Norlanex.Infrastructure.Extensions;
using Norlanex.Models.Instruments;

namespace Norlanex.Modules.Configuration.ViewModels.Channel
{
    public sealed class TabChannelConfigurationViewModel : BelradorViewModelBase
    {

        /// <summary>
        /// Leaves both properties null.
        /// </summary>
        public TabChannelConfigurationViewModel() : base()
        {

        }

        internal TabChannelConfigurationViewModel(IEventAggregator eventAggregator, ConfigurationViewModel configurationViewModel, E1900FlowProfessor flowProfessor) : base(eventAggregator)
        {
            ConfigurationViewModel = configurationViewModel;

            // The channel view model gets the flow professor directly, which its constructor needs
            // to read atmospheric pressure.
            ChannelConfigurationViewModel = new ChannelConfigurationViewModel(eventAggregator, configurationViewModel.GetChannelConfiguration(flowProfessor.Channel), flowProfessor);
        }

        #region ViewModelProperties

        public ChannelConfigurationViewModel ChannelConfigurationViewModel { get; private set; }

        public ConfigurationViewModel ConfigurationViewModel { get; private set; }
        
        #endregion
    }
}
