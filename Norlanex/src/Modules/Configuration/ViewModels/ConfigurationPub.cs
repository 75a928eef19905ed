/*
 * Publishes a whole configuration model by fanning each lifecycle call out to three child
 * publishers: one per channel and one for leak check. StartPublishing hands each child its slice
 * of the model, and StopPublishing and RepublishAll forward to every child in the same way.
 * PropertyChanged from the children is re-raised on this publisher. Its own handler then watches
 * for NumberOfChannels and pushes the current count into a hide-behavior publisher. Dispose
 * unhooks all handlers before disposing the children.
 */
using Norlanex.Infrastructure.Enums;
using Norlanex.Infrastructure.Events;
using Norlanex.Modules.Configuration.ViewModels.Channel;
using Prism.Events;
using System.ComponentModel;
using Belrador.MVVM.Models.Base;
using Belrador.Common.Modules.HideBehavior.Unfiltered;
using Norlanex.Modules.Configuration.ViewModels.LeakCheck;

namespace Norlanex.Modules.Configuration.ViewModels
{
    public sealed class ConfigurationPub : DataModelPublisher<Models.Configuration, ConfigurationChangedEvent, ConfigurationChangedEventArgs, object>
    {
        #region Fields

        private readonly ChannelConfigurationPub _Channel1ConfigurationPub;
        private readonly ChannelConfigurationPub _Channel2ConfigurationPub;
        private readonly HideBehaviorUnfilteredPublisher<NumberOfChannels> _HideBehaviorPublisher;
        private readonly LeakCheckConfigurationPub _LeakCheckConfigurationPub;

        /// <summary>
        /// Ensures the children are disposed at most once when Dispose is called repeatedly.
        /// </summary>
        private bool _Disposed;

        #endregion Fields

        #region Constructors

        public ConfigurationPub(IEventAggregator eventAggregator)
            : base(eventAggregator)
        {
            EnableOnPropertyChangedRebroadcast();
            // The two channel publishers differ only by the index passed here, 1 and 2.
            _Channel1ConfigurationPub = new ChannelConfigurationPub(eventAggregator, 1);
            _Channel2ConfigurationPub = new ChannelConfigurationPub(eventAggregator, 2);
            _LeakCheckConfigurationPub = new LeakCheckConfigurationPub(eventAggregator);
            _HideBehaviorPublisher = new HideBehaviorUnfilteredPublisher<NumberOfChannels>(eventAggregator, "NumberOfChannels");

            // This must run after the children are created: SubscribeToPropertyChanged skips any
            // child that is still null, so calling it earlier would leave the children unhooked.
            SubscribeToPropertyChanged();
        }

        #endregion Constructors

        #region Methods

        public override void RepublishAll()
        {
            base.RepublishAll();
            _Channel1ConfigurationPub.RepublishAll();
            _Channel2ConfigurationPub.RepublishAll();
            _LeakCheckConfigurationPub.RepublishAll();
            // The hide items are published last and read the current DataModel. Nothing is sent if
            // no model has been started.
            PublishNumberOfChannelsHideItems();
        }

        public override void StartPublishing(Models.Configuration dataModel)
        {
            // dataModel must be non-null, because its child configurations are dereferenced
            // directly after the base call.
            base.StartPublishing(dataModel);
            _Channel1ConfigurationPub.StartPublishing(dataModel.Channel1Configuration);
            _Channel2ConfigurationPub.StartPublishing(dataModel.Channel2Configuration);
            _LeakCheckConfigurationPub.StartPublishing(dataModel.LeakCheckConfiguration);
        }

        public override void StopPublishing()
        {
            base.StopPublishing();
            _Channel1ConfigurationPub.StopPublishing();
            _Channel2ConfigurationPub.StopPublishing();
            _LeakCheckConfigurationPub.StopPublishing();
        }

        private void _Pub_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // The re-raised event fires this publisher's own PropertyChanged, which
            // Configuration_PropertyChanged also handles. A child raising "NumberOfChannels" would
            // therefore trigger a hide-item publish too.
            RaisePropertyChanged(e.PropertyName);
        }

        private void Configuration_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Before StartPublishing, or after a stop that clears the model, there is no channel
            // count to read.
            if (DataModel != null)
            {
                if (e.PropertyName == "NumberOfChannels")
                {
                    PublishNumberOfChannelsHideItems();
                }
            }
        }

        private void PublishNumberOfChannelsHideItems()
        {
            if (_HideBehaviorPublisher == null)
            {
                return;
            }

            if (DataModel == null)
            {
                return;
            }

            // Sends the raw NumberOfChannels value. The hide publisher was created under the key
            // "NumberOfChannels".
            _HideBehaviorPublisher.SetValue(DataModel.NumberOfChannels);
        }

        private void SubscribeToPropertyChanged()
        {
            PropertyChanged += Configuration_PropertyChanged;

            if (_Channel1ConfigurationPub != null)
            {
                _Channel1ConfigurationPub.PropertyChanged += _Pub_PropertyChanged;
            }

            if (_Channel2ConfigurationPub != null)
            {
                _Channel2ConfigurationPub.PropertyChanged += _Pub_PropertyChanged;
            }

            if (_LeakCheckConfigurationPub != null)
            {
                _LeakCheckConfigurationPub.PropertyChanged += _Pub_PropertyChanged;
            }
        }

        private void UnsubscribeFromPropertyChanged()
        {
            PropertyChanged -= Configuration_PropertyChanged;

            if (_Channel1ConfigurationPub != null)
            {
                _Channel1ConfigurationPub.PropertyChanged -= _Pub_PropertyChanged;
            }

            if (_Channel2ConfigurationPub != null)
            {
                _Channel2ConfigurationPub.PropertyChanged -= _Pub_PropertyChanged;
            }

            if (_LeakCheckConfigurationPub != null)
            {
                _LeakCheckConfigurationPub.PropertyChanged -= _Pub_PropertyChanged;
            }
        }

        /// <summary>
        /// The handlers are removed before the children are disposed, so a child cannot call back
        /// into this publisher while it tears down. base.Dispose runs on every call, even after the
        /// guard has already been set.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (!_Disposed)
            {
                if (disposing)
                {
                    UnsubscribeFromPropertyChanged();

                    if (_Channel1ConfigurationPub != null)
                    {
                        _Channel1ConfigurationPub.Dispose();
                    }

                    if (_Channel2ConfigurationPub != null)
                    {
                        _Channel2ConfigurationPub.Dispose();
                    }

                    if (_LeakCheckConfigurationPub != null)
                    {
                        _LeakCheckConfigurationPub.Dispose();
                    }
                }

                _Disposed = true;
            }

            base.Dispose(disposing);
        }

        #endregion Methods
    }
}
