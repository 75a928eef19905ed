/*
 * The serializable log entry for one channel: its channel, the start time and run type of the last
 * sample, the total liters flowed and whether it was sampling. Every setter goes through
 * SetProperty, which is what SystemLogItemPublishControl listens to. ShallowClone copies the item
 * with MemberwiseClone.
 */
using System;
using System.Xml.Serialization;
using Belrador.MVVM.Interfaces;
using Belrador.MVVM.Models;
using Norlanex.Infrastructure.Enums;
using Prism.Mvvm;

namespace Norlanex.Modules.SystemLog.Models
{
    [Serializable, XmlType(TypeName = "SystemLogItem")]
    public sealed class SystemLogItem : BindableBase, ISystemLogItem, IFileModel<SystemLogItem>, IShallowCloneable<SystemLogItem>
    {
        #region Properties & Fields - Non-Public

        private Channel _Channel;
        private DateTime _LastSampleStartTime;
        private double _TotalLitersFlowed;
        private bool _WasSampling;
        private SampleRunType _LastSampleRunType;

        #endregion Properties & Fields - Non-Public

        #region Properties - Public

        public Channel Channel
        {
            get { return _Channel; }
            set { SetProperty(ref _Channel, value); }
        }

        public DateTime LastSampleStartTime
        {
            get { return _LastSampleStartTime; }
            set { SetProperty(ref _LastSampleStartTime, value); }
        }

        public SampleRunType LastSampleRunType
        {
            get { return _LastSampleRunType; }
            set { SetProperty(ref _LastSampleRunType, value); }
        }

        public double TotalLitersFlowed
        {
            get { return _TotalLitersFlowed; }
            set { SetProperty(ref _TotalLitersFlowed, value); }
        }

        public bool WasSampling
        {
            get { return _WasSampling; }
            set { SetProperty(ref _WasSampling, value); }
        }

        #endregion Properties - Public

        #region Methods - Public

        public void SetDefaultValues()
        {
            // Only the start time is set, to the local current time; the other fields keep their
            // type defaults (0, false, the enum's zero value).
            LastSampleStartTime = DateTime.Now;
        }

        #endregion Methods - Public

        #region IShallowCloneable<SystemLogItem>

        public SystemLogItem ShallowClone()
        {
            // MemberwiseClone copies each field; all the fields declared here are value types, so
            // the copy's values are independent.
            return MemberwiseClone() as SystemLogItem;
        }

        #endregion IShallowCloneable<SystemLogItem>
    }
}
