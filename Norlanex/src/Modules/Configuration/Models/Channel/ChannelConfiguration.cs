/*
 * Holds the settings for one sampling channel in a form that can be bound, validated and
 * serialized to XML. Every stored property is written through SetProperty. Setters whose value
 * feeds a computed or cross-checked property also raise a change notice for that name or re-run
 * validation of the dependent property. Properties marked XmlIgnore are recomputed from stored
 * fields on every read, so they are never persisted. Defaults and copies both go through
 * ClassCopyUtil.CopyFromOther. Three static CustomValidation methods check sample volume and
 * end-pressure bounds, and all three pass without checking when the channel is disabled.
 */
using Belrador.MVVM.Attributes;
using Belrador.MVVM.Interfaces;
using Belrador.MVVM.Models;
using BelradorFP.Enums;
using BelradorFP.Extensions;
using BelradorFP.Utils;
using Norlanex.Infrastructure.Enums;
using Norlanex.Infrastructure.Extensions;
using Belrador.Common.Utils;
using Belrador.MVVM.Models.Base;
using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Windows;
using System.Xml.Serialization;
using Belrador.Common.Extensions;
using Belrador.Common.Enums;

namespace Norlanex.Modules.Configuration.Models.Channel
{
    /// <summary>
    /// Because it implements IShallowCloneable and IFileModel, this type can be cloned cheaply and
    /// handled as a file-backed model. It also implements IChannelConfiguration, which lets the
    /// copy constructor and the extension helpers accept it.
    /// </summary>
    [Serializable]
    [XmlType("ChannelConfiguration")]
    public class ChannelConfiguration : ValidatableBindableBase, IShallowCloneable<ChannelConfiguration>, IFileModel<ChannelConfiguration>,
        IChannelConfiguration
    {
        #region Fields

        private double _AutoSampleIntervalDuration;
        private UnitOfTime _AutoSampleIntervalUnitOfTime;
        private DateTime _AutoSampleStartTime;
        private double _CalibratedFlowRateCCMin;
        private Infrastructure.Enums.Channel _Channel;
        private double _CustomSampleVolumeML;
        private double _CustomTargetVacuumRemainingInHg;
        private int _DefaultSampleDurationMins;
        private EndPressureTargets _EndPressureTarget;
        private double _FlowRangeMax;
        private double _FlowRangeMin;
        private bool _IsAutoSampleIntervalEnabled;
        private bool _IsEnabled;
        private bool _IsGrabSampleModeEnabled;
        private bool _IsVerifyPositiveOffEnabled;
        private double _MaxAllowedStartPsia;
        private double _MaxEndPsia;
        private int _MaxStepPosition;
        private double _MinEndPsia;
        private NumberOfPositions _NumberOfPositions;
        private double _PostFlushDurationMins;
        /// <summary>
        /// Despite its name, this field backs the obsolete StopSampleAtTargetPressure property.
        /// </summary>
        private bool _PreferDurationOverPressure;
        private double _PreFlushDurationMins;
        private RestrictorTypes _Restrictor;
        private VolumeTypes _SampleVolume;
        private double _TargetEndPsia;
        private TargetVacuumTypes _TargetVacuumValue;
        private bool _EnableContinuousSampling;

        #endregion Fields

        #region Constructors
        /// <summary>
        /// XmlSerializer builds instances through a public parameterless constructor. At run time
        /// the fields therefore stay at their CLR defaults until deserialization or
        /// SetDefaultValues fills them. Only in the designer are channel One defaults loaded, so
        /// previews show realistic values.
        /// </summary>
        public ChannelConfiguration()
        {
            // GetIsInDesignMode needs some DependencyObject to query, so a throwaway one is
            // created here.
            if (DesignerProperties.GetIsInDesignMode(new DependencyObject()))
            {
                SetDefaultValues();
            }
        }
        public ChannelConfiguration(IChannelConfiguration copyFrom)
        {
            // Any IChannelConfiguration implementation can be the source; ClassCopyUtil decides
            // which members are carried over.
            ClassCopyUtil.CopyFromOther(copyFrom, this);
        }
        #endregion Constructors

        #region Properties

        public double AutoSampleIntervalDuration
        {
            get { return _AutoSampleIntervalDuration; }
            set { SetProperty(ref _AutoSampleIntervalDuration, value); }
        }

        public UnitOfTime AutoSampleIntervalUnitOfTime
        {
            get { return _AutoSampleIntervalUnitOfTime; }
            set { SetProperty(ref _AutoSampleIntervalUnitOfTime, value); }
        }

        public DateTime AutoSampleStartTime
        {
            get { return _AutoSampleStartTime; }
            set { SetProperty(ref _AutoSampleStartTime, value); }
        }

        public double CalibratedFlowRateCCMin
        {
            get { return _CalibratedFlowRateCCMin; }
            set
            {
                // SetProperty reports whether the value actually changed. The dependent notice is
                // raised only then, so assigning the same value again stays silent.
                if (SetProperty(ref _CalibratedFlowRateCCMin, value))
                {
                    RaisePropertyChanged("FormattedCalibratedFlowRate");
                }
            }
        }

        public Infrastructure.Enums.Channel Channel
        {
            get { return _Channel; }
            set
            {
                if (SetProperty(ref _Channel, value))
                {
                    // ChannelName has no backing field, so bindings learn of its change only
                    // through this explicit notice.
                    RaisePropertyChanged("ChannelName");
                }
            }
        }

        [XmlIgnore]
        public string ChannelName
        {
            get { return Channel.GetDisplayName(); }
        }

        /// <summary>
        /// The named static method runs with the whole instance in its context, so it can also
        /// consult SampleVolume and IsEnabled.
        /// </summary>
        [CustomValidation(typeof(ChannelConfiguration), "ValidateCustomSampleVolumeML")]
        public double CustomSampleVolumeML
        {
            get { return _CustomSampleVolumeML; }
            set { SetProperty(ref _CustomSampleVolumeML, value); }
        }

        public double CustomTargetVacuumRemainingInHg
        {
            get { return _CustomTargetVacuumRemainingInHg; }
            set
            {
                // The MinEndPsia and MaxEndPsia validators compare against a target pressure
                // computed from this instance. Changing this input therefore re-runs both checks,
                // even though neither end value has changed.
                if (SetProperty(ref _CustomTargetVacuumRemainingInHg, value))
                {
                    ValidateProperty("MinEndPsia");
                    ValidateProperty("MaxEndPsia");
                }
            }
        }

        /// <summary>
        /// Range bounds are inclusive, so 1 and 50000 both pass.
        /// </summary>
        [Range(1, 50000)]
        public int DefaultSampleDurationMins
        {
            get { return _DefaultSampleDurationMins; }
            set { SetProperty(ref _DefaultSampleDurationMins, value); }
        }

        public EndPressureTargets EndPressureTarget
        {
            get { return _EndPressureTarget; }
            set
            {
                if (SetProperty(ref _EndPressureTarget, value))
                {
                    ValidateProperty("MinEndPsia");
                    ValidateProperty("MaxEndPsia");
                }
            }
        }

        [Range(0, 1000)]
        public double FlowRangeMax
        {
            get { return _FlowRangeMax; }
            set { SetProperty(ref _FlowRangeMax, value); }
        }

        [Range(0, 1000)]
        public double FlowRangeMin
        {
            get { return _FlowRangeMin; }
            set { SetProperty(ref _FlowRangeMin, value); }
        }

        [XmlIgnore]
        public string FormattedCalibratedFlowRate
        {
            // FlowRateFormatter.Format returns a value that is turned into text with ToString. The
            // result changes whenever CalibratedFlowRateCCMin changes, which is why that setter
            // raises this name.
            get { return FlowRateFormatter.Format(CalibratedFlowRateCCMin, false).ToString(); }
        }

        public bool IsAutoSampleIntervalEnabled
        {
            get { return _IsAutoSampleIntervalEnabled; }
            set { SetProperty(ref _IsAutoSampleIntervalEnabled, value); }
        }

        [XmlIgnore]
        public bool IsCustomSampleValue
        {
            // Depends only on SampleVolume, whose setter raises this name whenever it changes.
            get { return SampleVolume.IsCustom(); }
        }

        [XmlIgnore]
        public bool IsCustomTargetVacuumValue
        {
            get { return TargetVacuumValue.IsCustom(); }
        }

        public bool IsEnabled
        {
            get { return _IsEnabled; }
            set
            {
                if (SetProperty(ref _IsEnabled, value))
                {
                    // UsesRotaryValve and UsesPositionPressureSensors are evaluated from this
                    // whole instance by ChannelConfigurationExtensions. They are re-announced here
                    // so that bindings re-read them.
                    RaisePropertyChanged("UsesRotaryValve");
                    RaisePropertyChanged("UsesPositionPressureSensors");
                }
            }
        }

        public bool IsGrabSampleModeEnabled
        {
            get { return _IsGrabSampleModeEnabled; }
            set { SetProperty(ref _IsGrabSampleModeEnabled, value); }
        }

        public bool IsVerifyPositiveOffEnabled
        {
            get { return _IsVerifyPositiveOffEnabled; }
            set { SetProperty(ref _IsVerifyPositiveOffEnabled, value); }
        }



        [Range(0.01, 10)]
        public double MaxAllowedStartPsia
        {
            get { return _MaxAllowedStartPsia; }
            set { SetProperty(ref _MaxAllowedStartPsia, value); }
        }


        [CustomValidation(typeof(ChannelConfiguration), "ValidateMaxEndPsia")]
        public double MaxEndPsia
        {
            get { return _MaxEndPsia; }
            set { SetProperty(ref _MaxEndPsia, value); }
        }

        /// <summary>
        /// Accepts step positions from 19000 to 24000 inclusive. Any value outside that band fails
        /// validation.
        /// </summary>
        [Range(19000, 24000)]
        public int MaxStepPosition
        {
            get { return _MaxStepPosition; }
            set { SetProperty(ref _MaxStepPosition, value); }
        }

        [CustomValidation(typeof(ChannelConfiguration), "ValidateMinEndPsia")]
        public double MinEndPsia
        {
            get { return _MinEndPsia; }
            set { SetProperty(ref _MinEndPsia, value); }
        }

        public NumberOfPositions NumberOfPositions
        {
            get { return _NumberOfPositions; }
            set
            {
                if (SetProperty(ref _NumberOfPositions, value))
                {
                    RaisePropertyChanged("UsesRotaryValve");
                    RaisePropertyChanged("UsesPositionPressureSensors");
                }
            }
        }


        public double PostFlushDurationMins
        {
            get { return _PostFlushDurationMins; }
            set { SetProperty(ref _PostFlushDurationMins, value); }
        }


        public double PreFlushDurationMins
        {
            get { return _PreFlushDurationMins; }
            set { SetProperty(ref _PreFlushDurationMins, value); }
        }

        public RestrictorTypes Restrictor
        {
            get { return _Restrictor; }
            set
            {
                if (SetProperty(ref _Restrictor, value))
                {
                    RaisePropertyChanged("RestrictorName");
                }
            }
        }

        [XmlIgnore]
        public string RestrictorName
        {
            get { return Restrictor.GetDisplayName(); }
        }

        public VolumeTypes SampleVolume
        {
            get { return _SampleVolume; }
            set
            {
                if (SetProperty(ref _SampleVolume, value))
                {
                    RaisePropertyChanged("IsCustomSampleValue");
                    // ValidateCustomSampleVolumeML skips its check unless the volume is custom.
                    // Switching SampleVolume can therefore add or clear an error on
                    // CustomSampleVolumeML.
                    ValidateProperty("CustomSampleVolumeML");
                }
            }
        }


        /// <summary>
        /// Reads and writes _PreferDurationOverPressure. The property is kept so that stored XML
        /// containing this element still deserializes.
        /// </summary>
        [Obsolete("StopSampleAtTargetPressure is deprecated, MaxEndPsia now handles when to end a sample due to over fill")]
        public bool StopSampleAtTargetPressure
        {
            get { return _PreferDurationOverPressure; }
            set { SetProperty(ref _PreferDurationOverPressure, value); }
        }

        public double TargetEndPsia
        {
            get { return _TargetEndPsia; }
            set
            {
                // Raises change notices for both end limits; this setter does not call
                // ValidateProperty.
                if (SetProperty(ref _TargetEndPsia, value))
                {
                    RaisePropertyChanged("MinEndPsia");
                    RaisePropertyChanged("MaxEndPsia");
                }
            }
        }

        public TargetVacuumTypes TargetVacuumValue
        {
            get { return _TargetVacuumValue; }
            set
            {
                if (SetProperty(ref _TargetVacuumValue, value))
                {
                    RaisePropertyChanged("IsCustomTargetVacuumValue");
                    // As with EndPressureTarget, both end-pressure limits are revalidated because
                    // their targets are computed from this instance.
                    ValidateProperty("MinEndPsia");
                    ValidateProperty("MaxEndPsia");
                }
            }
        }

        /// <summary>
        /// Both properties are computed on read and never stored in XML.
        /// </summary>
        [XmlIgnore]
        [PublishIgnore]
        public bool UsesPositionPressureSensors
        {
            get { return ChannelConfigurationExtensions.UsesPositionPressureSensors(this); }
        }

        [XmlIgnore]
        [PublishIgnore]
        public bool UsesRotaryValve
        {
            get { return ChannelConfigurationExtensions.UsesRotaryValve(this); }
        }

        /// <summary>
        /// Allows samples to be taken one after the other.
        /// </summary>
        public bool EnableContinuousSampling
        {
            get { return _EnableContinuousSampling; }
            set { SetProperty(ref _EnableContinuousSampling, value); }
        }



        #endregion Properties

        #region Methods

        /// <summary>
        /// Copies the factory default for channel One onto this instance, so channel-specific
        /// defaults are channel One's. Use the overload below to get another channel's defaults.
        /// </summary>
        public void SetDefaultValues()
        {
            ClassCopyUtil.CopyFromOther(ChannelConfigurationFactory.CreateDefault(Infrastructure.Enums.Channel.One), this);
        }

        public void SetDefaultValues(Infrastructure.Enums.Channel channel)
        {
            ClassCopyUtil.CopyFromOther(ChannelConfigurationFactory.CreateDefault(channel), this);
        }

        public ChannelConfiguration ShallowClone()
        {
            // MemberwiseClone copies every field. That includes the value-typed settings above and
            // any reference-typed fields inherited from the base class, and those references are
            // shared with the original rather than copied.
            return MemberwiseClone() as ChannelConfiguration;
        }


        /// <summary>
        /// The obj argument (the property value) is ignored; every check reads the instance found
        /// in the validation context. The method returns Success when that instance is not a
        /// ChannelConfiguration, the channel is disabled, or the volume is not custom. Otherwise
        /// the volume must lie between 1 and 30000 mL inclusive. For example, 30000 passes, 30000.5
        /// fails the upper check, and 0.5 fails the lower check.
        /// </summary>
        public static ValidationResult ValidateCustomSampleVolumeML(object obj, ValidationContext context)
        {
            var instance = context.ObjectInstance as ChannelConfiguration;

            if (instance == null)
            {
                return ValidationResult.Success;
            }

            if (!instance.IsEnabled)
            {
                return ValidationResult.Success;
            }

            if (!instance.IsCustomSampleValue)
            {
                return ValidationResult.Success;
            }

            if (instance.CustomSampleVolumeML > 30000d)
            {
                return new ValidationResult(string.Format("Sample volume cannot be greater than {0} mL", 30000d.ToString()));
            }

            if (instance.CustomSampleVolumeML < 1d)
            {
                return new ValidationResult(string.Format("Sample volume cannot be less than {0} mL", 1d.ToString()));
            }

            return ValidationResult.Success;
        }

        /// <summary>
        /// The fixed ceiling of 15 is checked first, so a value such as 16 is rejected before any
        /// target is computed. After that, MaxEndPsia must be at least the target that
        /// TargetEndPressureAsPsia(14.7) returns. For example, with a target of 12.34, a MaxEndPsia
        /// of 12 fails and the message shows "12.34", while 12.34 itself passes.
        /// </summary>
        public static ValidationResult ValidateMaxEndPsia(object obj, ValidationContext context)
        {
            var instance = context.ObjectInstance as ChannelConfiguration;
            if (instance == null)
            {
                return ValidationResult.Success;
            }

            if (!instance.IsEnabled)
            {
                return ValidationResult.Success;
            }

            if (instance.MaxEndPsia > 15d)
            {
                return new ValidationResult(string.Format("Max End Psia cannot be greater than {0} psia", 15d.ToString()));
            }

            // The target is computed only after the fixed bound has passed.
            var targetPsia = instance.TargetEndPressureAsPsia(14.7);

            if (instance.MaxEndPsia < targetPsia)
            {
                return new ValidationResult(string.Format("Max End Psia cannot be less than target end psia of {0}", targetPsia.ToString("N2")));
            }

            return ValidationResult.Success;
        }

        /// <summary>
        /// This mirrors ValidateMaxEndPsia. MinEndPsia must be at least 1 psia and no greater than
        /// the computed target. For example, with a target of 12.34, a value of 0.5 fails the
        /// floor, 13 fails the target check, and 12.34 passes.
        /// </summary>
        public static ValidationResult ValidateMinEndPsia(object obj, ValidationContext context)
        {
            var instance = context.ObjectInstance as ChannelConfiguration;
            if (instance == null)
            {
                return ValidationResult.Success;
            }

            if (!instance.IsEnabled)
            {
                return ValidationResult.Success;
            }

            // The floor is checked before the target is computed. A value of 0 therefore reports
            // the 1 psia limit, not the target.
            if (instance.MinEndPsia < 1d)
            {
                return new ValidationResult(string.Format("Min End Psia cannot be less than {0} psia", 1d.ToString()));
            }

            var targetPsia = instance.TargetEndPressureAsPsia(14.7);

            if (instance.MinEndPsia > targetPsia)
            {
                return new ValidationResult(string.Format("Min End Psia cannot be more than target end psia of {0}", targetPsia.ToString("N2")));
            }

            return ValidationResult.Success;
        }

        #endregion Methods
    }
}
