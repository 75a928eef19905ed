/*
 * Backs the calibration panel for one channel. It exposes display values from a
 * ChannelConfigurationSub and keeps Progress and RequiredBallast in step with events tagged with
 * this channel's id. Changes from the configuration sub are re-raised under the same names, plus
 * derived names that depend on them. Writing ManifoldVolumeML publishes
 * ManifoldVolumeChangedEvent, which CS1200CalibrationProcess takes up for the same channel id.
 * Both this class and the process listen to RequiredBallastChangedEvent.
 */
namespace Norlanex.Modules.CS1200Calibration.ViewModels
{
    using System.ComponentModel;

    using Belrador.MVVM.Models;
    using Belrador.MVVM.Models.Base;
    using Norlanex.Infrastructure.Events;
    using Norlanex.Infrastructure.Extensions;
    using Norlanex.Modules.Configuration.Models;
    using Norlanex.Modules.Configuration.ViewModels;
    using Norlanex.Modules.Configuration.ViewModels.Channel;
    using BelradorFP.Extensions;

    using global::Prism.Events;
    using Norlanex.Infrastructure.Enums;
    using BelradorFP.Enums;
using BelradorFP.Modules.FlowRate.Models;
using Norlanex.Infrastructure.ViewModels;
using System;
    using ProgressChangedEventArgs = Norlanex.Infrastructure.Events.ProgressChangedEventArgs;

    public class CS1200CalibrationViewModel : EventAggregatorBindableBase
    {
        private readonly ChannelConfigurationSub _ChannelConfiguration;

        /// <summary>
        /// Byte form of the channel; it is compared against each incoming event's Filter and
        /// attached to the event this class publishes.
        /// </summary>
        private readonly byte _ChannelId;

        private double _ManifoldVolumeML;

        private int _Progress;

        private BallastTypes _RequiredBallast;

        /// <summary>
        /// SubscribeToEvents runs last, after the channel id and configuration sub that the
        /// handlers use are set.
        /// </summary>
        internal CS1200CalibrationViewModel(IEventAggregator eventAggregator, Channel channel, ICollectionView collectionView) : base(eventAggregator)
            {
            this.Channel = channel;
            this._ChannelId = channel.ToByte();
            this._ChannelConfiguration = new ChannelConfigurationSub(eventAggregator, channel);
            this.CollectionView = collectionView;

            this.SubscribeToEvents();
        }

        public Channel Channel { get; private set; }

        public ICollectionView CollectionView { get; private set; }

        /// <summary>
        /// Read fresh from the configuration sub on every get; its change is signalled when the sub
        /// reports Restrictor.
        /// </summary>
        public string EquippedRestrictor
        {
            get
            {
                return this._ChannelConfiguration.Restrictor.GetDisplayName();
            }
        }

        public bool IsGrabSampleModeEnabled
        {
            get
            {
                return this._ChannelConfiguration.IsGrabSampleModeEnabled;
            }
        }

        /// <summary>
        /// SetProperty reports whether the value actually changed, so the event goes out only on a
        /// change: setting 12.5 twice in a row publishes once.
        /// </summary>
        public double ManifoldVolumeML
        {
            get
            {
                return this._ManifoldVolumeML;
            }

            set
            {
                var valueChanged = this.SetProperty(ref this._ManifoldVolumeML, value);
                if (valueChanged)
                {
                    this.RaiseManifoldVolumeChanged(value);
                }
            }
        }

        /// <summary>
        /// Changed only by ProgressChangedEvent for this channel.
        /// </summary>
        public int Progress
        {
            get
            {
                return this._Progress;
            }

            private set
            {
                this.SetProperty(ref this._Progress, value);
            }
        }

        public BallastTypes RequiredBallast
        {
            get
            {
                return this._RequiredBallast;
            }

            private set
            {
                this.SetProperty(ref this._RequiredBallast, value);
            }
        }

        /// <summary>
        /// Built on every read from the channel and restrictor display names, in the form "CH
        /// &lt;channel&gt; - Restrictor &lt;restrictor&gt;".
        /// </summary>
        public string LegendLabel
        {
            get
            {
                return string.Format("CH {0} - Restrictor {1}", this.Channel.GetDisplayName(),
                    this._ChannelConfiguration.Restrictor.GetDisplayName());
            }
        }

        /// <summary>
        /// Every property name from the configuration sub is re-raised as it stands, so bindings on
        /// matching names refresh. Sample volume changes also raise DisplayVolume, and a restrictor
        /// change raises the two properties built from the restrictor.
        /// </summary>
        private void ChannelConfiguration_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            this.RaisePropertyChanged(e.PropertyName);

            if (e.PropertyName == "SampleVolume" || e.PropertyName == "CustomSampleVolumeML")
            {
                this.RaisePropertyChanged("DisplayVolume");
            }
            if (e.PropertyName == "Restrictor")
            {
                this.RaisePropertyChanged("EquippedRestrictor");
                this.RaisePropertyChanged("LegendLabel");
            }
        }

        /// <summary>
        /// Progress events from other channels are dropped by the Filter check.
        /// </summary>
        private void OnProgressChangedCallBack(ProgressChangedEventArgs e)
        {
            if (e.Filter != this._ChannelId)
            {
                return;
            }

            this.Progress = e.Value;
        }

        private void OnRequiredBallastChangedCallBack(RequiredBallastChangedEventArgs e)
        {
            if (e.Filter != this._ChannelId)
            {
                return;
            }

            this.RequiredBallast = e.Value;
        }

        /// <summary>
        /// Skipped when there is no event aggregator. The value is tagged with this channel's id,
        /// which is the id the process for this channel filters on.
        /// </summary>
        private void RaiseManifoldVolumeChanged(double value)
        {
            if (this.EventAggregator != null)
            {
                this.EventAggregator.GetEvent<ManifoldVolumeChangedEvent>().Publish(new ManifoldVolumeChangedEventArgs(value, this._ChannelId));
            }
        }

        private void SubscribeToEvents()
        {
            this.SubscribeToPropertyChanged();
            this.SubscribeToProgressChanged();
            this.SubscribeToRequiredBallastChanged();
        }

        private void SubscribeToProgressChanged()
        {
            if (this.EventAggregator != null)
            {
                this.EventAggregator.GetEvent<ProgressChangedEvent>().Subscribe(this.OnProgressChangedCallBack);
            }
        }

        /// <summary>
        /// Attached whether or not EventAggregator is set, unlike the two event-bus subscriptions.
        /// </summary>
        private void SubscribeToPropertyChanged()
        {
            this._ChannelConfiguration.PropertyChanged += this.ChannelConfiguration_PropertyChanged;
        }

        private void SubscribeToRequiredBallastChanged()
        {
            if (this.EventAggregator != null)
            {
                this.EventAggregator.GetEvent<RequiredBallastChangedEvent>().Subscribe(this.OnRequiredBallastChangedCallBack);
            }
        }
    }
}
