/*
 * Read-only view of the whole configuration, built from a subscribed data model plus three child
 * subscribers: one per channel and one for leak check. Scalar properties read straight from
 * DataModel, while Channel1Configuration, Channel2Configuration and LeakCheckConfiguration hand
 * out the child subscribers themselves. Each child's PropertyChanged is forwarded from this
 * object, with channel names gaining a "1:" or "2:" prefix, so a single listener here sees every
 * change. The subscriptions are made at the end of each constructor and removed in Dispose before
 * the children are disposed.
 */
using Norlanex.Infrastructure.Enums;
using Norlanex.Infrastructure.Events;
using Norlanex.Infrastructure.Extensions;
using Norlanex.Modules.Configuration.Models;
using Norlanex.Modules.Configuration.Models.Channel;
using Norlanex.Modules.Configuration.Models.LeakCheck;
using Norlanex.Modules.Configuration.ViewModels.Channel;
using Norlanex.Modules.Configuration.ViewModels.LeakCheck;
using Belrador.MVVM.ViewModels.Base;
using Prism.Events;
using System.ComponentModel;

namespace Norlanex.Modules.Configuration.ViewModels
{
    public sealed class ConfigurationSub
        : DataModelSubscriber<Models.Configuration, ConfigurationChangedEvent, ConfigurationChangedEventArgs, object>, IConfiguration
    {
        #region --- Fields ---

        private readonly ChannelConfigurationSub _Channel1ConfigurationSub;
        private readonly ChannelConfigurationSub _Channel2ConfigurationSub;
        private readonly LeakCheckConfigurationSub _LeakCheckConfigurationSub;

        #endregion

        #region --- Constructors ---

        /// <summary>
        /// Chains to the configuration constructor with a null event aggregator and the
        /// ConfigurationFactory defaults as the starting values.
        /// </summary>
        public ConfigurationSub()
            : this(null, ConfigurationFactory.CreateDefault())
        {
        }

        /// <summary>
        /// The children start without initial values, and the base is asked to enable its
        /// data-model command wrapper.
        /// </summary>
        internal ConfigurationSub(IEventAggregator eventAggregator)
            : base(eventAggregator, enableDataModelCommandWrapper: true)
        {
            _Channel1ConfigurationSub = new ChannelConfigurationSub(eventAggregator, Norlanex.Infrastructure.Enums.Channel.One);
            _Channel2ConfigurationSub = new ChannelConfigurationSub(eventAggregator, Norlanex.Infrastructure.Enums.Channel.Two);
            _LeakCheckConfigurationSub = new LeakCheckConfigurationSub(eventAggregator);
            SubscribeToPropertyChangedEvents();
        }

        /// <summary>
        /// configuration must not be null, because its channel and leak-check parts are read
        /// directly. The base receives a new Models.Configuration built from it, and each child
        /// gets the matching sub-configuration.
        /// </summary>
        internal ConfigurationSub(IEventAggregator eventAggregator, IConfiguration configuration)
            : base(eventAggregator, new Models.Configuration(configuration), true)
        {
            //
            // Channel Configurations
            //
            _Channel1ConfigurationSub = new ChannelConfigurationSub(eventAggregator, Norlanex.Infrastructure.Enums.Channel.One, configuration.Channel1Configuration);
            _Channel2ConfigurationSub = new ChannelConfigurationSub(eventAggregator, Norlanex.Infrastructure.Enums.Channel.Two, configuration.Channel2Configuration);

            //
            // Leak Check Configuration
            //
            _LeakCheckConfigurationSub = new LeakCheckConfigurationSub(eventAggregator, configuration.LeakCheckConfiguration);

            // Hooked only after all three children exist, so every forwarding handler has a live
            // source.
            SubscribeToPropertyChangedEvents();
        }

        #endregion

        #region --- Properties ---

        public IChannelConfiguration Channel1Configuration
        {
            get { return _Channel1ConfigurationSub; }
        }

        public IChannelConfiguration Channel2Configuration
        {
            get { return _Channel2ConfigurationSub; }
        }

        public bool EnableSamplingLog
        {
            get { return DataModel.EnableSamplingLog; }
        }

        public bool IsDataLoggerEnabled
        {
            get { return DataModel.IsDataLoggerEnabled; }
        }

        public bool IsFPResetDisplayEnabled
        {
            get { return DataModel.IsFPResetDisplayEnabled; }
        }

        public ILeakCheckConfiguration LeakCheckConfiguration
        {
            get { return _LeakCheckConfigurationSub; }
        }

        public NumberOfChannels NumberOfChannels
        {
            get { return DataModel.NumberOfChannels; }
        }

        public string SerialNumber
        {
            get { return DataModel.SerialNumber; }
        }

        public string SiteName
        {
            get { return DataModel.SiteName; }
        }

        /// <summary>
        /// Computed by an extension method over this IConfiguration rather than read from
        /// DataModel; its change notice is raised by the channel handlers below.
        /// </summary>
        public bool UsesRotaryValve
        {
            get { return this.UsesRotaryValve(); }
        }

        public bool EnableCSVExport => DataModel.EnableCSVExport;

        public string CSVExportPath => DataModel.CSVExportPath;

        public string CSVExportFolderPath => DataModel.CSVExportFolderPath;

        public string CSVExportFileName => DataModel.CSVExportFileName;

        public bool AbortSampleOnMotorStall
        {
            get { return DataModel.AbortSampleOnMotorStall; }
        }

        public bool KeepCanisterIdOnSequenceItemClear
        {
            get { return DataModel.KeepCanisterIdOnSequenceItemClear; }
        }

        public RestrictorAssembly RestrictorAssembly
        {
            get { return DataModel.RestrictorAssembly; }
        }

        #endregion

        #region --- Methods ---

        /// <summary>
        /// Returns a new model object constructed from the values this object exposes, not
        /// DataModel itself.
        /// </summary>
        public override Models.Configuration ShallowCloneOfUnderLyingModel()
        {
            return new Models.Configuration(this);
        }

        /// <summary>
        /// Forwards every channel 1 change as "1:" plus the name; for example, "MaxEndPsia" becomes
        /// "1:MaxEndPsia". "UsesRotaryValve" is also raised first without a prefix, because this
        /// object exposes a property of that name.
        /// </summary>
        private void _Channel1ConfigurationSub_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "UsesRotaryValve")
            {
                RaisePropertyChanged(e.PropertyName);
            }

            RaisePropertyChanged($"1:{e.PropertyName}");
        }

        /// <summary>
        /// Same forwarding as channel 1 but with the prefix "2:", so listeners can tell the two
        /// channels apart.
        /// </summary>
        private void _Channel2ConfigurationSub_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "UsesRotaryValve")
            {
                RaisePropertyChanged(e.PropertyName);
            }

            RaisePropertyChanged($"2:{e.PropertyName}");
        }

        /// <summary>
        /// Leak-check names are forwarded unchanged, without a prefix.
        /// </summary>
        private void _LeakCheckConfigurationSub_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            RaisePropertyChanged(e.PropertyName);
        }

        private void SubscribeToPropertyChangedEvents()
        {
            if (_Channel1ConfigurationSub != null)
            {
                _Channel1ConfigurationSub.PropertyChanged += _Channel1ConfigurationSub_PropertyChanged;
            }

            if (_Channel2ConfigurationSub != null)
            {
                _Channel2ConfigurationSub.PropertyChanged += _Channel2ConfigurationSub_PropertyChanged;
            }

            if (_LeakCheckConfigurationSub != null)
            {
                _LeakCheckConfigurationSub.PropertyChanged += _LeakCheckConfigurationSub_PropertyChanged;
            }
        }

        /// <summary>
        /// Mirrors SubscribeToPropertyChangedEvents and is called from Dispose.
        /// </summary>
        private void UnsubscribeFromPropertyChangedEvents()
        {
            if (_Channel1ConfigurationSub != null)
            {
                _Channel1ConfigurationSub.PropertyChanged -= _Channel1ConfigurationSub_PropertyChanged;
            }

            if (_Channel2ConfigurationSub != null)
            {
                _Channel2ConfigurationSub.PropertyChanged -= _Channel2ConfigurationSub_PropertyChanged;
            }

            if (_LeakCheckConfigurationSub != null)
            {
                _LeakCheckConfigurationSub.PropertyChanged -= _LeakCheckConfigurationSub_PropertyChanged;
            }
        }

        #endregion

        #region --- Private ---

        private bool _Disposed;

        /// <summary>
        /// The _Disposed flag makes repeated calls skip the cleanup, but base.Dispose still runs on
        /// every call. The handlers are detached before each child is disposed.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (!_Disposed)
            {
                if (disposing)
                {
                    UnsubscribeFromPropertyChangedEvents();
                    _Channel1ConfigurationSub?.Dispose();
                    _Channel2ConfigurationSub?.Dispose();
                    _LeakCheckConfigurationSub?.Dispose();
                }

                _Disposed = true;
            }

            base.Dispose(disposing);
        }

        #endregion
    }
}
