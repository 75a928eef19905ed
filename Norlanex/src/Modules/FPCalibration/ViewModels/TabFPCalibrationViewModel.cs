/*
 * Backs the calibration tab. It holds one pressure-calibration view model per channel and one
 * atmosphere view model, and offers a single command that applies all their setpoints. The
 * internal constructor links each channel's view model to that channel's flow device from the
 * Instrument and to the matching item of the shared FPCalibrationViewModel. A ConfigurationSub is
 * watched so that bindings to IsSingleChannel refresh when the channel count changes.
 */
using System.ComponentModel;
using Belrador.MVVM.Commands;
using Belrador.MVVM.ViewModels.Base;
using Norlanex.Infrastructure.Enums;
using Norlanex.Infrastructure.Extensions;
using Norlanex.Modules.Configuration.ViewModels;
using Norlanex.Models.Instruments;
using Prism.Events;

namespace Norlanex.Modules.FPCalibration.ViewModels
{
    public sealed class TabFPCalibrationViewModel : BelradorViewModelBase
    {
        private readonly ConfigurationSub _Configuration;
        private readonly Instrument _Instrument;
        #region Constructors
        /// <summary>
        /// Passes a null event aggregator to the base and assigns none of the fields or child view
        /// models, so every property on this path stays null.
        /// </summary>
        public TabFPCalibrationViewModel()
            : base(null)
        {
        }

        internal TabFPCalibrationViewModel(IEventAggregator eventAggregator,
                                            Instrument instrument,
                                            FPCalibrationViewModel fpCalibrationViewModel)
            : base(eventAggregator)
        {
            _Instrument = instrument;

            _Configuration = new ConfigurationSub(eventAggregator);
            // This must be assigned before the two channel view models are built, because their
            // constructors read FP1Calibration and FP2Calibration through this property.
            FPCalibrationViewModel = fpCalibrationViewModel;
            FP1PsiaCalibrationViewModel = new FPPsiaCalibrationViewModel(eventAggregator,
                                                                              _Instrument.GetFlowProfessor(Channel.One),
                                                                              FPCalibrationViewModel.FP1Calibration);
            FP2PsiaCalibrationViewModel = new FPPsiaCalibrationViewModel(eventAggregator,
                                                                              _Instrument.GetFlowProfessor(Channel.Two),
                                                                              FPCalibrationViewModel.FP2Calibration);
            AtmospherePsiaViewModel = new AtmospherePsiaViewModel(eventAggregator,
                                                                  FPCalibrationViewModel,
                                                                  _Instrument);

            Initialize();
        }
        #endregion


        #region Properties
        public BelradorCommand ApplySetpointsCommand
        { get; private set; }

        public AtmospherePsiaViewModel AtmospherePsiaViewModel
        { get; private set; }
        
        public FPPsiaCalibrationViewModel FP1PsiaCalibrationViewModel
        { get; private set; }
        
        public FPPsiaCalibrationViewModel FP2PsiaCalibrationViewModel
        { get; private set; }
        
        public FPCalibrationViewModel FPCalibrationViewModel
        { get; private set; }
        
        public bool IsSingleChannel
        {
            get { return _Configuration.IsSingleChannel(); }
        }
        #endregion


        #region Methods
        /// <summary>
        /// IsSingleChannel is computed from the configuration on each read and has no field of its
        /// own. A change of NumberOfChannels is therefore forwarded as a change of IsSingleChannel.
        /// </summary>
        private void _Configuration_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "NumberOfChannels")
            {
                RaisePropertyChanged("IsSingleChannel");
            }
        }

        /// <summary>
        /// Setpoints are applied in a fixed order: channel one, then channel two, then atmospheric
        /// pressure.
        /// </summary>
        private void ApplySetpointsExecute(object obj)
        {
            FP1PsiaCalibrationViewModel.ApplySetpoints();
            FP2PsiaCalibrationViewModel.ApplySetpoints();
            AtmospherePsiaViewModel.ApplySetpoints();
        }

        private void Initialize()
        {
            this.ApplySetpointsCommand = new BelradorCommand(this.ApplySetpointsExecute, false);

            _Configuration.PropertyChanged += _Configuration_PropertyChanged;
        }
        #endregion
    }
}
