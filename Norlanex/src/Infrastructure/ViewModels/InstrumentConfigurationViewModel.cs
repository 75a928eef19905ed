/*
 * Presents instrument configuration flags as read-only properties over a ConfigurationSub. The
 * flags are per-channel rotary valve and position pressure sensor use, the data logger and FP
 * reset display switches, and single-channel mode. Every getter reads straight from that object,
 * so nothing is cached here. Instead, the configuration's PropertyChanged names are translated
 * into this class's property names and re-raised, including the combined either-channel
 * properties.
 */
using Norlanex.Infrastructure.Extensions;
using Norlanex.Modules.Configuration.Models;
using Norlanex.Modules.Configuration.ViewModels;
using Belrador.MVVM.ViewModels.Base;
using Prism.Events;
using Belrador.MVVM.Models;

namespace Norlanex.Infrastructure.ViewModels
{
    public sealed class InstrumentConfigurationViewModel : BelradorViewModelBase
    {
        #region Fields
        private readonly ConfigurationSub _Configuration;
        #endregion

        #region Constructor

        internal InstrumentConfigurationViewModel(IEventAggregator eventAggregator)
            : base(eventAggregator)
        {           
            // This overload builds ConfigurationSub from the aggregator alone; the other one also
            // passes an initial IConfiguration. Both attach the same handler, which bindings need
            // in order to see later changes.
            _Configuration = new ConfigurationSub(eventAggregator);
            _Configuration.PropertyChanged += _Configuration_PropertyChanged;
        }       

        internal InstrumentConfigurationViewModel(IEventAggregator eventAggregator, IConfiguration initial)
            : base(eventAggregator)
        {            
            _Configuration = new ConfigurationSub(eventAggregator, initial);
            _Configuration.PropertyChanged += _Configuration_PropertyChanged;
        }        
        #endregion

        #region Properties

        public bool CH1UsesPositionPressureSensors
        {
            get { return _Configuration.Channel1Configuration.UsesPositionPressureSensors; }
        }

        public bool CH1UsesRotaryValve
        {
            get { return _Configuration.Channel1Configuration.UsesRotaryValve; }
        }

        public bool CH2UsesPositionPressureSensors
        {
            get { return _Configuration.Channel2Configuration.UsesPositionPressureSensors; }
        }

        public bool CH2UsesRotaryValve
        {
            get { return _Configuration.Channel2Configuration.UsesRotaryValve; }
        }

        public bool IsDataLoggerEnabled
        {
            get { return _Configuration.IsDataLoggerEnabled; }
        }

        public bool IsFPResetDisplayEnabled
        {
            get { return _Configuration.IsFPResetDisplayEnabled; }
        }

        /// <summary>
        /// IsSingleChannel comes from an extension method on the configuration and is refreshed
        /// only on NumberOfChannels changes.
        /// </summary>
        public bool IsSingleChannel
        {
            get { return _Configuration.IsSingleChannel(); }
        }

        /// <summary>
        /// True when either channel uses them; for example, CH1 false and CH2 true gives true.
        /// </summary>
        public bool UsesPositionPressureSensors
        {
            get { return CH1UsesPositionPressureSensors || CH2UsesPositionPressureSensors; }
        }

        public bool UsesRotaryValve
        {
            get { return CH1UsesRotaryValve || CH2UsesRotaryValve; }
        }
        #endregion

        #region Methods       

        private void _Configuration_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Source names carry a channel prefix, "1:" or "2:", for per-channel settings. Each
            // maps to the matching CH1 or CH2 property plus the combined property, because the
            // combined getter depends on both channels.
            switch (e.PropertyName)
            {
                case "NumberOfChannels":
                    RaisePropertyChanged("IsSingleChannel");
                    break;
                case "1:UsesRotaryValve":
                    RaisePropertyChanged("CH1UsesRotaryValve");
                    RaisePropertyChanged("UsesRotaryValve");
                    break;
                case "2:UsesRotaryValve":
                    RaisePropertyChanged("CH2UsesRotaryValve");
                    RaisePropertyChanged("UsesRotaryValve");
                    break;
                case "1:UsesPositionPressureSensors":
                    RaisePropertyChanged("CH1UsesPositionPressureSensors");
                    RaisePropertyChanged("UsesPositionPressureSensors");
                    break;
                case "2:UsesPositionPressureSensors":
                    RaisePropertyChanged("CH2UsesPositionPressureSensors");
                    RaisePropertyChanged("UsesPositionPressureSensors");
                    break;
                // These two names are the same in both classes, so the incoming name is forwarded
                // as is.
                case "IsDataLoggerEnabled":
                case "IsFPResetDisplayEnabled":
                    RaisePropertyChanged(e.PropertyName);
                    break;
                // Any other configuration change raises nothing here.
                default:
                    return;
            }
        }
        #endregion
    }
}
