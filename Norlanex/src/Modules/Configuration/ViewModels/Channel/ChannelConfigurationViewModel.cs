/*
 * Drives one channel's configuration screen by recomputing derived values whenever the
 * ChannelConfiguration, the flow professor's atmospheric pressure or a calibrated-position event
 * changes. A single TargetFlowRateParameters object collects target end pressure, canister volume
 * and sample duration, and from it the calibrated flow-rate setpoint is calculated. The setpoint
 * drives the recommended restrictor and whether the stored calibrated flow matches. The restrictor
 * and sample volume give the minimum and maximum fill durations, which the configured duration is
 * checked against. The two error flags rebuild ErrorMessages whenever either one changes.
 */
using BelradorFP.Instrument;
using BelradorFP.Modules.Pressure.Models;
using BelradorFP.Modules.RX63N;
using BelradorFP.Modules.Restrictors;
using Belrador.MVVM.Commands;
using Belrador.MVVM.ViewModels.Base;
using Norlanex.Modules.Configuration.Models.Channel;
using Prism.Events;
using System;
using System.ComponentModel;
using System.Linq;
using System.Text;
using Belrador.Common.Controls.Indicators;
using Norlanex.Infrastructure.Extensions;
using Norlanex.Infrastructure.Events;
using Norlanex.Infrastructure.Enums;
using BelradorFP.Enums;
using BelradorFP.Extensions;
using Norlanex.Models.Instruments;
using BelradorFP.Utils.TargetFlowRate;
using BelradorFP.Utils;

namespace Norlanex.Modules.Configuration.ViewModels.Channel
{
    using Channel = Norlanex.Infrastructure.Enums.Channel;

    public sealed class ChannelConfigurationViewModel : BelradorViewModelBase
    {
        /// <summary>
        /// Last computed target flow rate. A change here cascades to the formatted text, the
        /// recommended restrictor and the match flag.
        /// </summary>
        private double _CalibratedFlowRateSetpoint;

        private bool _DoesFlowRateMatchSetpoint;

        private string _ErrorMessages;

        private readonly FlowProfessorBase _FlowProfessor;

        /// <summary>
        /// Null means no calibrated-position event for this channel has arrived yet; the status
        /// getter treats null the same as false.
        /// </summary>
        private bool? _IsCalibratedPositionSet;

        private double _MaxDurationMinutes;

        private double _MinDurationMinutes;

        private string _RecommendedRestrictor;

        private RestrictorTypes _RecommendedRestrictorType;

        private BallastTypes _RequiredBallast;

        private bool _RestrictorIsNotRecommendedError;

        private bool _SamplingDurationOutOfRangeError;

        /// <summary>
        /// Each Update method below fills one field of this object, so it always holds the latest
        /// value of each input even when only one input changed. Sample temperature stays fixed at
        /// 25.
        /// </summary>
        private readonly TargetFlowRateParameters _TargetFlowRateParameters = new TargetFlowRateParameters { SampleTempCelsius = 25 };

        private const string RESTRICTOR_NOT_RECOMMENDED_MESSAGE = "The configured restrictor does not match the recommended restrictor";

        private const string SAMPLING_DURATION_OUT_OF_RANGE_MESSAGE = "Sampling duration is outside the range of the configured restrictor";

        /// <summary>
        /// Null until the first pressure update, so that first update always triggers a
        /// recalculation.
        /// </summary>
        private double? _PreviousAtmPsia;
        
        /// <summary>
        /// Builds a default channel-one configuration but attaches no handlers, no command and no
        /// flow professor, so derived values stay at their defaults.
        /// </summary>
        public ChannelConfigurationViewModel()
        {
            ChannelConfiguration = ChannelConfigurationFactory.CreateDefault(Channel.One);
        }

        /// <summary>
        /// Handlers are attached before ValidateProperties so any ErrorsChanged it raises is
        /// handled. UpdateTargetFlowRateParameters reads _FlowProfessor.AtmospherePsia without a
        /// null check, so a flow professor is required here.
        /// </summary>
        internal ChannelConfigurationViewModel(IEventAggregator eventAggregator, ChannelConfiguration channelConfiguration, FlowProfessorBase flowProfessor) : base(eventAggregator)
        {
            _FlowProfessor = flowProfessor;

            ChannelConfiguration = channelConfiguration;

            ChannelConfiguration.PropertyChanged += ChannelConfiguration_PropertyChanged;

            ChannelConfiguration.ErrorsChanged += ChannelConfiguration_ErrorsChanged;

            ChannelConfiguration.ValidateProperties();

            SetCalibratedFlowRateCommand = new BelradorCommand(SetCalibratedFlowRateExecute);

            SubscribeToAtmospherePsiaChanged();

            SubscribeToCalibratedPositionSuccess();

            UpdateTargetFlowRateParameters();

            UpdateRequiredBallast();

            // Raised once at the end so bindings pick up errors left by the initial validation.
            RaisePropertyChanged(nameof(CurrentError));
        }

        public double CalibratedFlowRateSetpoint
        {
            get => _CalibratedFlowRateSetpoint;
            private set
            {
                // Runs only on an actual change. The recommended restrictor is recomputed before
                // the match flag, and it also refreshes the not-recommended error.
                if (SetProperty(ref _CalibratedFlowRateSetpoint, value))
                {

                    RaisePropertyChanged(nameof(FormattedCalibratedFlowRateSetpoint));

                    UpdateRecommendedRestrictor();

                    UpdateDoesFlowRateMatchSetpoint();
                };
            }
        }

        /// <summary>
        /// Grab-sample mode is always Ok. With no event or a false value the status is Warning.
        /// When the position is set, it is InProgress while the stored flow differs from the
        /// setpoint and Ok once they match.
        /// </summary>
        public StatusIcons CalibratedPositionSetStatus
        {
            get
            {
                if (ChannelConfiguration.IsGrabSampleModeEnabled)
                {
                    return StatusIcons.Ok;
                }
                if (!IsCalibratedPositionSetPrivate.HasValue)
                {
                    return StatusIcons.Warning;
                }
                else if (!IsCalibratedPositionSetPrivate.Value)
                {
                    return StatusIcons.Warning;
                }
                else if ((!DoesFlowRateMatchSetpoint) && (IsCalibratedPositionSetPrivate.Value))
                {
                    return StatusIcons.InProgress;
                }
                else if ((DoesFlowRateMatchSetpoint) && (IsCalibratedPositionSetPrivate.Value))
                {
                    return StatusIcons.Ok;
                }
                else
                {
                    return StatusIcons.Unknown;
                }
            }
        }

        public ChannelConfiguration ChannelConfiguration { get; private set; }

        /// <summary>
        /// Only the first validation error is shown, with a prefix; the text is empty when there
        /// are none.
        /// </summary>
        public string CurrentError => ChannelConfiguration.HasErrors ? $"Error: {ChannelConfiguration.Errors.First()}" : "";

        public bool DoesFlowRateMatchSetpoint
        {
            get => _DoesFlowRateMatchSetpoint;
            private set
            {
                if (SetProperty(ref _DoesFlowRateMatchSetpoint, value))
                {
                    RaisePropertyChanged(nameof(CalibratedPositionSetStatus));
                }
            }
        }

        public string ErrorMessages
        {
            get => _ErrorMessages;
            private set
            {
                SetProperty(ref _ErrorMessages, value);
            }
        }

        public string FormattedCalibratedFlowRateSetpoint => BelradorFP.Utils.FlowRateFormatter.Format(CalibratedFlowRateSetpoint, false).ToString();
        public bool HasErrors => ChannelConfiguration.HasErrors;

        public double MaxDurationMinutes
        {
            get => _MaxDurationMinutes;
            private set
            {
                if (SetProperty(ref _MaxDurationMinutes, value))
                {
                    UpdateSamplingDurationOutOfRangeError();
                }
            }
        }

        public double MinDurationMinutes
        {
            get => _MinDurationMinutes;
            private set
            {
                if (SetProperty(ref _MinDurationMinutes, value))
                {
                    UpdateSamplingDurationOutOfRangeError();
                }
            }
        }

        public string RecommendedRestrictor
        {
            get => _RecommendedRestrictor;
            private set
            {
                SetProperty(ref _RecommendedRestrictor, value);
            }
        }

        /// <summary>
        /// The ballast event is published on every assignment, even when the value is unchanged,
        /// because the publish is outside the SetProperty check.
        /// </summary>
        public BallastTypes RequiredBallast
        {
            get => _RequiredBallast;
            private set
            {
                SetProperty(ref _RequiredBallast, value);

                RaiseRequiredBallastChanged(value);
            }
        }

        public bool RestrictorIsNotRecommendedError
        {
            get => _RestrictorIsNotRecommendedError;
            private set
            {
                if (SetProperty(ref _RestrictorIsNotRecommendedError, value))
                {
                    UpdateErrorMessages();
                }
            }
        }

        public bool SamplingDurationOutOfRangeError
        {
            get => _SamplingDurationOutOfRangeError;
            private set
            {
                if (SetProperty(ref _SamplingDurationOutOfRangeError, value))
                {
                    UpdateErrorMessages();
                };
            }
        }

        /// <summary>
        /// For example, NumberOfPositions.One gives AsInt() of 1, so the continuous-sampling option
        /// is hidden.
        /// </summary>
        public bool ShowEnableContinuousSampling => ChannelConfiguration.NumberOfPositions.AsInt() > 1;

        public BelradorCommand SetCalibratedFlowRateCommand { get; private set; }

        #region PrivateMembers

        private bool? IsCalibratedPositionSetPrivate
        {
            get => _IsCalibratedPositionSet;

            set
            {
                if (SetProperty(ref _IsCalibratedPositionSet, value))
                {
                    RaisePropertyChanged(nameof(CalibratedPositionSetStatus));
                }
            }
        }

        private void ChannelConfiguration_ErrorsChanged(object sender, DataErrorsChangedEventArgs e)
        {
            RaisePropertyChanged(nameof(CurrentError));
            RaisePropertyChanged(nameof(HasErrors));
        }

        /// <summary>
        /// Each handled property first updates the affected input in _TargetFlowRateParameters,
        /// then recomputes the setpoint, then the fill durations. Properties not listed are
        /// ignored.
        /// </summary>
        private void ChannelConfiguration_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch(e.PropertyName)
            {
                case nameof(ChannelConfiguration.EndPressureTarget):
                case nameof(ChannelConfiguration.CustomTargetVacuumRemainingInHg):
                case nameof(ChannelConfiguration.TargetVacuumValue):
                case nameof(ChannelConfiguration.TargetEndPsia):
                    UpdateTargetEndPressure();
                    UpdateCalibratedFlowRateSetpoint();
                    UpdateMinAndMaxFillDurationMins();
                    break;
                case nameof(ChannelConfiguration.SampleVolume):
                case nameof(ChannelConfiguration.IsCustomSampleValue):
                case nameof(ChannelConfiguration.CustomSampleVolumeML):
                    UpdateSampleVolume();
                    UpdateCalibratedFlowRateSetpoint();
                    UpdateMinAndMaxFillDurationMins();
                    break;
                case nameof(ChannelConfiguration.DefaultSampleDurationMins):
                    UpdateSampleDuration();
                    UpdateCalibratedFlowRateSetpoint();
                    // Called directly here because a duration change leaves min and max unchanged,
                    // so their setters would not re-check the range.
                    UpdateSamplingDurationOutOfRangeError();
                    break;
                case nameof(ChannelConfiguration.Restrictor):
                    UpdateMinAndMaxFillDurationMins();
                    UpdateRestrictorIsNotRecommendedError();
                    UpdateRequiredBallast();
                    break;
                case nameof(ChannelConfiguration.IsGrabSampleModeEnabled):
                    RaisePropertyChanged(nameof(CalibratedPositionSetStatus));
                    UpdateRestrictorIsNotRecommendedError();
                    UpdateSamplingDurationOutOfRangeError();
                    break;
                case nameof(ChannelConfiguration.NumberOfPositions):
                    // Switching to one position forces continuous sampling off before the option
                    // is hidden.
                    if (ChannelConfiguration.NumberOfPositions == NumberOfPositions.One)
                    {
                        ChannelConfiguration.EnableContinuousSampling = false;
                    }

                    RaisePropertyChanged(nameof(ShowEnableContinuousSampling));
                    break;
            }
        }

        /// <summary>
        /// The slowest operating flow gives the longest fill. For example, a volume of 6000 at a
        /// minimum flow of 10 gives 600. Convert.ToInt32 rounds to the nearest integer, and a NaN
        /// or overflowing quotient throws, which is caught and turned into 0.
        /// </summary>
        private int GetMaxFillDurationMins(RestrictorTypes restrictorType, double sampleVolume)
        {
            if (restrictorType == RestrictorTypes.None)
            {
                return 0;
            }

            if (sampleVolume <= 0)
            {
                return 0;
            }

            double flowRate = new RestrictorModel(ChannelConfiguration.Restrictor).MinOperatingFlow;

            if (flowRate <= 0)
            {
                return 0;
            }

            try
            {
                return Convert.ToInt32(sampleVolume / flowRate);
            }
            catch
            {

            }

            return 0;
        }

        /// <summary>
        /// The fastest operating flow gives the shortest fill. For example, 6000 at a maximum flow
        /// of 100 gives 60. As with the maximum, any failure yields 0.
        /// </summary>
        private int GetMinFillDurationMins(RestrictorTypes restrictorType, double sampleVolume)
        {
            if (restrictorType == RestrictorTypes.None)
            {
                return 0;
            }

            if (sampleVolume <= 0)
            {
                return 0;
            }

            double flowRate = new RestrictorModel(ChannelConfiguration.Restrictor).MaxOperatingFlow;

            if (flowRate <= 0)
            {
                return 0;
            }

            try
            {
                return Convert.ToInt32(sampleVolume / flowRate);
            }
            catch
            {

            }

            return 0;
        }

        private void OnCalibratedPositionSuccessCallBack(CalibratedPositionSuccessEventArgs e)
        {
            // The event is shared by all channels, so only events whose filter equals this
            // channel's byte are applied.
            if (e.Filter != ChannelConfiguration.Channel.ToByte())
            {
                return;
            }

            IsCalibratedPositionSetPrivate = e.Value;
        }

        private void RaiseRequiredBallastChanged(BallastTypes ballast)
        {
            // Skipped when there is no aggregator. The channel byte goes with the event so
            // listeners can filter.
            if (EventAggregator != null)
            {
                EventAggregator.GetEvent<RequiredBallastChangedEvent>().Publish(new RequiredBallastChangedEventArgs(ballast, ChannelConfiguration.Channel.ToByte()));
            }
        }

        /// <summary>
        /// CalibratedFlowRateCCMin is not one of the properties handled in
        /// ChannelConfiguration_PropertyChanged, so the match flag is re-evaluated explicitly.
        /// Right after this it is true.
        /// </summary>
        private void SetCalibratedFlowRateExecute(object obj)
        {
            ChannelConfiguration.CalibratedFlowRateCCMin = CalibratedFlowRateSetpoint;

            UpdateDoesFlowRateMatchSetpoint();
        }

        private void SubscribeToAtmospherePsiaChanged()
        {
            if (_FlowProfessor != null)
            {

                _FlowProfessor.PressureUpdated += _FlowProfessor_PressureUpdated;

            }
        }

        /// <summary>
        /// Recalculation happens only when atmospheric pressure differs exactly from the last value
        /// seen. The end pressure depends on atmosphere, and the setpoint and durations depend on
        /// the end pressure.
        /// </summary>
        private void _FlowProfessor_PressureUpdated(IFPPressureData pressureData)
        {
            if (!_PreviousAtmPsia.HasValue || _PreviousAtmPsia.Value != pressureData.AtmospherePsia )
            {
                _PreviousAtmPsia = pressureData.AtmospherePsia;

                UpdateTargetEndPressure();

                UpdateCalibratedFlowRateSetpoint();

                UpdateMinAndMaxFillDurationMins();
            }
        }

        private void SubscribeToCalibratedPositionSuccess()
        {
            if (EventAggregator != null)
            {
                EventAggregator.GetEvent<CalibratedPositionSuccessEvent>().Subscribe(OnCalibratedPositionSuccessCallBack);
            }
        }

        /// <summary>
        /// When the custom volume fails validation or any input is zero or negative, the previous
        /// setpoint is kept, so the calculator never receives a zero duration, volume or pressure.
        /// </summary>
        private void UpdateCalibratedFlowRateSetpoint()
        {
            if (!ChannelConfiguration.ValidateProperty(nameof(ChannelConfiguration.CustomSampleVolumeML)))
            {
                return;
            }
          
            if (_TargetFlowRateParameters.SampleDurationMins <= 0)
            {
                return;
            }

            if (_TargetFlowRateParameters.CanisterVolumeCC <= 0)
            {
                return;
            }

            if (_TargetFlowRateParameters.TargetEndPsia <= 0)
            {
                return;
            }

            CalibratedFlowRateSetpoint = TargetFlowRateCalculator.CalculateTargetFlowRate(_TargetFlowRateParameters);
        }

        private void UpdateDoesFlowRateMatchSetpoint()
        {
            // Exact double equality is used. A setpoint copied by SetCalibratedFlowRateExecute
            // matches, but any recomputed difference, however small, does not.
            DoesFlowRateMatchSetpoint = CalibratedFlowRateSetpoint == ChannelConfiguration.CalibratedFlowRateCCMin;
        }

        /// <summary>
        /// The text is rebuilt from both flags every time, one line per active error, and is empty
        /// when neither flag is set.
        /// </summary>
        private void UpdateErrorMessages()
        {
            ErrorMessages = string.Empty;

            StringBuilder stringBuilder = new StringBuilder();

            if (RestrictorIsNotRecommendedError)
            {
                stringBuilder.AppendLine(RESTRICTOR_NOT_RECOMMENDED_MESSAGE);
            }

            if (SamplingDurationOutOfRangeError)
            {
                stringBuilder.AppendLine(SAMPLING_DURATION_OUT_OF_RANGE_MESSAGE);
            }

            ErrorMessages = stringBuilder.ToString();
        }

        private void UpdateMinAndMaxFillDurationMins()
        {
            // The volume to sample comes from the target end pressure at the current atmosphere
            // and the configured sample volume.
            double sampleVolume = SampleVolumeCalculator.GetVolumeToSample(ChannelConfiguration.TargetEndPressureAsPsia(_FlowProfessor.AtmospherePsia), ChannelConfiguration.SampleVolumeML(), false);

            MinDurationMinutes = GetMinFillDurationMins(ChannelConfiguration.Restrictor, sampleVolume);

            MaxDurationMinutes = GetMaxFillDurationMins(ChannelConfiguration.Restrictor, sampleVolume);
        }

        private void UpdateRecommendedRestrictor()
        {
            RestrictorModel restrictor = RestrictorClassifier.GetBestRestrictorForTargetFlowRate(CalibratedFlowRateSetpoint);

            RecommendedRestrictor = restrictor.DisplayName;

            // Kept so UpdateRestrictorIsNotRecommendedError can compare it with the configured
            // restrictor.
            _RecommendedRestrictorType = restrictor.RestrictorValue;

            UpdateRestrictorIsNotRecommendedError();
        }

        private void UpdateRequiredBallast()
        {
            RequiredBallast = RequiredBallastHelper.GetRequiredBallast(ChannelConfiguration.Restrictor.GetHiMaxFlow());
        }

        /// <summary>
        /// Grab-sample mode suppresses the error; otherwise it is set whenever the configured
        /// restrictor differs from the recommended one.
        /// </summary>
        private void UpdateRestrictorIsNotRecommendedError()
        {
            if (ChannelConfiguration.IsGrabSampleModeEnabled)
            {
                RestrictorIsNotRecommendedError = false;
            }
            else if (_RecommendedRestrictorType != ChannelConfiguration.Restrictor)
            {
                RestrictorIsNotRecommendedError = true;
            }
            else
            {
                RestrictorIsNotRecommendedError = false;
            }
        }

        private void UpdateSampleDuration()
        {
            _TargetFlowRateParameters.SampleDurationMins = ChannelConfiguration.DefaultSampleDurationMins;
        }

        private void UpdateSampleVolume()
        {
            _TargetFlowRateParameters.CanisterVolumeCC = ChannelConfiguration.SampleVolumeML();
        }

        /// <summary>
        /// The range is inclusive: a duration equal to the minimum or maximum is accepted. For
        /// example, with a range of 60 to 600, a duration of 30 is an error and 600 is not. With
        /// restrictor None both bounds are 0, so any positive duration is flagged unless
        /// grab-sample mode is on.
        /// </summary>
        private void UpdateSamplingDurationOutOfRangeError()
        {
            if (ChannelConfiguration.IsGrabSampleModeEnabled)
            {
                SamplingDurationOutOfRangeError = false;
            }
            else if (ChannelConfiguration.DefaultSampleDurationMins < MinDurationMinutes)
            {
                SamplingDurationOutOfRangeError = true;
            }
            else if (ChannelConfiguration.DefaultSampleDurationMins > MaxDurationMinutes)
            {
                SamplingDurationOutOfRangeError = true;
            }
            else
            {
                SamplingDurationOutOfRangeError = false;
            }
        }

        private void UpdateTargetEndPressure()
        {
            _TargetFlowRateParameters.TargetEndPsia = ChannelConfiguration.TargetEndPressureAsPsia(_FlowProfessor.AtmospherePsia);
        }

        /// <summary>
        /// All three inputs are set before the setpoint is computed. UpdateRecommendedRestrictor is
        /// called explicitly because the setpoint setter only triggers it on a change, and the
        /// setpoint may stay unchanged when a guard returns early. Durations come last.
        /// </summary>
        private void UpdateTargetFlowRateParameters()
        {
            UpdateTargetEndPressure();

            UpdateSampleVolume();

            UpdateSampleDuration();

            UpdateCalibratedFlowRateSetpoint();

            UpdateRecommendedRestrictor();

            UpdateMinAndMaxFillDurationMins();
        }
        #endregion
    }
}
