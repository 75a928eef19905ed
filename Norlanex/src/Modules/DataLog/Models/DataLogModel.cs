using System;
using System.Xml.Serialization;
using Belrador.MVVM.Models.Base;

namespace Norlanex.Modules.DataLog.Models
{
    /// <summary>
    /// The data log file: the entries plus the site name and serial number of the instrument that
    /// recorded them, which head the report.
    /// </summary>
    [Serializable, XmlType(TypeName = "DataLog")]
    public class DataLogModel : CollectionModelBase<DataLogSequence, DataLogItem>
    {
        private string _SerialNumber;
        private string _SiteName;

        public string SerialNumber
        {
            get { return _SerialNumber; }
            set { SetProperty(ref _SerialNumber, value); }
        }

        public string SiteName
        {
            get { return _SiteName; }
            set { SetProperty(ref _SiteName, value); }
        }

        /// <summary>
        /// A new model with shallow clones of the entries, and the same site name and serial number.
        /// </summary>
        public DataLogModel DeepClone()
        {
            var clone = (DataLogModel)InternalDeepClone();
            clone.SerialNumber = SerialNumber;
            clone.SiteName = SiteName;
            return clone;
        }

        /// <summary>
        /// The copy shares the entry collection with this model.
        /// </summary>
        public DataLogModel ShallowClone()
        {
            return (DataLogModel)InternalShallowClone();
        }
    }
}
