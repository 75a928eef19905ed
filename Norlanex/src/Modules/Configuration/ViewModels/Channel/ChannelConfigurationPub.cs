/*
 * Publishes one channel's configuration model, keyed by a byte channel id, and alongside it drives
 * a filtered hide-behaviour value named "NumberOfPositions" for that channel. The constructor
 * builds the hide publisher before hooking its own PropertyChanged. Changes to IsEnabled or
 * NumberOfPositions on a non-null DataModel then republish the hide value: the model's
 * NumberOfPositions while the channel is enabled, and NumberOfPositions.None while it is disabled.
 * RepublishAll sends the base publication first and then the same hide value.
 */
using Norlanex.Infrastructure.Enums;
using Norlanex.Infrastructure.Events;
using Norlanex.Modules.Configuration.Models.Channel;
using Belrador.Common.Modules.HideBehavior.Filtered;
using Belrador.MVVM.Commands;
using Belrador.MVVM.Models.Base;
using Belrador.MVVM.ViewModels.Base;
using Prism.Events;
using System.ComponentModel;

namespace Norlanex.Modules.Configuration.ViewModels.Channel
{
    public sealed class ChannelConfigurationPub
        : DataModelPublisher<Modules.Configuration.Models.Channel.ChannelConfiguration, ChannelConfigurationChangedEvent, ChannelConfigurationChangedEventArgs, object, byte>
    {
        #region --- Constructors ---

        /// <summary>
        /// The same channelId is given to the base publisher and to the hide publisher, so the hide
        /// value is tagged with the same channel as the configuration events.
        /// </summary>
        public ChannelConfigurationPub(IEventAggregator eventAggregator, byte channelId)
            : base(eventAggregator, channelId)
        {
            _ChannelId = channelId;
            _HideBehaviorPublisher = new HideBehaviorFilteredPublisher<NumberOfPositions, byte>(
                eventAggregator, "NumberOfPositions", channelId);
            EnableOnPropertyChangedRebroadcast();
            PropertyChanged += ChannelConfigurationPub_PropertyChanged;
        }

        #endregion

        #region --- Methods ---

        public override void RepublishAll()
        {
            base.RepublishAll();
            PublishNumberOfPositionsHideItems();
        }

        protected override ChannelConfigurationChangedEventArgs CreateEventArgs(object value, byte channelId, string propertyName = null, object sender = null)
        {
            return new ChannelConfigurationChangedEventArgs(value, channelId, propertyName, sender);
        }

        private void ChannelConfigurationPub_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Both branches require DataModel because the republish helpers read its properties;
            // with no model attached, these changes are ignored.
            if (DataModel != null && e.PropertyName == "IsEnabled")
            {
                RepublishNumberOfPositionsOnIsEnabledChanged();
            }
            if (DataModel != null && e.PropertyName == "NumberOfPositions")
            {
                PublishNumberOfPositionsHideItems();
            }
        }

        private void PublishDisabledNumberOfPositionsHideItems()
        {
            if (_HideBehaviorPublisher == null)
            {
                return;
            }
            _HideBehaviorPublisher.SetValue(NumberOfPositions.None);
        }

        private void PublishNumberOfPositionsHideItems()
        {
            if (_HideBehaviorPublisher == null)
            {
                return;
            }

            if (DataModel == null)
            {
                return;
            }

            // A disabled channel publishes None whatever count it stores; for example, a disabled
            // channel set to NumberOfPositions.One still publishes None.
            _HideBehaviorPublisher.SetValue(DataModel.IsEnabled ? DataModel.NumberOfPositions : NumberOfPositions.None);
        }

        private void RepublishNumberOfPositionsOnIsEnabledChanged()
        {
            // Dereferences DataModel without a check; its only caller has already tested it for
            // null.
            if (DataModel.IsEnabled)
            {
                PublishNumberOfPositionsHideItems();
            }
            else
            {
                PublishDisabledNumberOfPositionsHideItems();
            }
        }

        #endregion

        #region --- Fields ---

        private readonly byte _ChannelId;
        private readonly HideBehaviorFilteredPublisher<NumberOfPositions, byte> _HideBehaviorPublisher;

        #endregion
    }
}
