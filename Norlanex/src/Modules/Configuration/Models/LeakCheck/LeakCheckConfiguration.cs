/*
 * Holds leak-check settings with change notification and XML serialization support. The factory
 * returns an instance with defaults: a 1-minute check, a maximum leak rate of 0.09 psid/min, a
 * maximum start pressure of 1.0 psia, and both retries and the step-by-step guide turned on. The
 * interface constructor copies values from another leak-check configuration, and ShallowClone
 * duplicates this one field by field.
 */
using Belrador.MVVM.Attributes;
using Belrador.MVVM.Interfaces;
using Belrador.MVVM.Models;
using Belrador.MVVM.Models.Base;
using Norlanex.Infrastructure.Enums;
using Prism.Mvvm;
using System;
using System.Xml.Serialization;
using Belrador.Common.Utils;

namespace Norlanex.Modules.Configuration.Models.LeakCheck
{
    internal static class LeakCheckConfigurationFactory
    {
        internal static LeakCheckConfiguration CreateDefault()
        {
            var leakCheckConfiguration = new LeakCheckConfiguration();
            leakCheckConfiguration.SetDefaultValues();

            return leakCheckConfiguration;
        }
    }

    [Serializable]
    [XmlType(TypeName = "LeakCheckConfiguration")]
    public class LeakCheckConfiguration : BindableBase, IFileModel<LeakCheckConfiguration>, IShallowCloneable<LeakCheckConfiguration>, ILeakCheckConfiguration
    {
        private double _LeakCheckDurationMinutes;
        private double _MaxLeakRatePsidPerMinute;
        private double _MaxLeakStartPsia;
        private bool _RetryFailedLeakChecks;
        private bool _UseStepByStepGuide;

        /// <summary>
        /// A public parameterless constructor is needed for XML serialization. It sets no values,
        /// so fields stay zero or false until SetDefaultValues or deserialization fills them.
        /// </summary>
        public LeakCheckConfiguration()
        { 
        }

        internal LeakCheckConfiguration(ILeakCheckConfiguration copyFrom)
        {
            // Values come from the source's ILeakCheckConfiguration members through ClassCopyUtil
            // rather than from explicit assignments.
            ClassCopyUtil.CopyFromOther<ILeakCheckConfiguration, LeakCheckConfiguration>(source: copyFrom, target: this);
        }

        public double LeakCheckDurationMinutes
        {
            get
            {
                return _LeakCheckDurationMinutes;
            }
            set
            {
                SetProperty(ref _LeakCheckDurationMinutes, value);
            }
        }

        public double MaxLeakRatePsidPerMinute
        {
            get
            {
                return _MaxLeakRatePsidPerMinute;
            }
            set
            {
                SetProperty(ref _MaxLeakRatePsidPerMinute, value);
            }
        }

        public double MaxLeakStartPsia
        {
            get
            {
                return _MaxLeakStartPsia;
            }
            set
            {
                SetProperty(ref _MaxLeakStartPsia, value);
            }
        }

        public bool RetryFailedLeakChecks
        {
            get
            {
                return _RetryFailedLeakChecks;
            }
            set
            {
                SetProperty(ref _RetryFailedLeakChecks, value);
            }
        }

        public bool UseStepByStepGuide
        {
            get
            {
                return _UseStepByStepGuide;
            }
            set
            {
                SetProperty(ref _UseStepByStepGuide, value);
            }
        }

        public void SetDefaultValues()
        {
            LeakCheckDurationMinutes = 1d;

            MaxLeakRatePsidPerMinute = 0.09;

            MaxLeakStartPsia = 1.0;

            RetryFailedLeakChecks = true;

            UseStepByStepGuide = true;
        }

        public LeakCheckConfiguration ShallowClone()
        {
            // MemberwiseClone creates an object of the same runtime type and copies every field.
            // With only value-type fields declared here, the clone does not share these settings
            // with the original.
            return MemberwiseClone() as LeakCheckConfiguration;
        }
    }
}
