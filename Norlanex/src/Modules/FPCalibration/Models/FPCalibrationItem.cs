using System;
using Belrador.Common.Utils;
using Belrador.MVVM.Attributes;
using Belrador.MVVM.Interfaces;
using Belrador.MVVM.Models;
using Norlanex.Infrastructure.Enums;
using Prism.Mvvm;

namespace Norlanex.Modules.FPCalibration.Models
{
    /// <summary>
    /// The XML type name ties this class to existing saved calibration files.
    /// </summary>
    [Serializable(), System.Xml.Serialization.XmlType(TypeName = "FlowProfessorCalibrationItem")]
    public sealed class FPCalibrationItem : BindableBase, IFPCalibrationItem, IFileModel<FPCalibrationItem>, IShallowCloneable<FPCalibrationItem>
    {
        #region Fields
        private Channel _Channel;

        private Int32 _Gain;
        private Int32 _Zero;
        #endregion


        #region Constructors
        /// <summary>
        /// Used by Model.Load()
        /// </summary>
        public FPCalibrationItem()
        {
            // Need an empty constructor to call from file model load
        }

        /// <summary>
        /// Used by Model.ShallowClone()
        /// </summary>
        /// <param name="copyFrom"></param>
        internal FPCalibrationItem(IFPCalibrationItem copyFrom)
        {
            // Copies member values from any IFPCalibrationItem implementation.
            ClassCopyUtil.CopyFromOther(copyFrom, this);
        }
        #endregion

        #region Properties
        /// <summary>
        /// Channel is set directly without notification; it identifies the item rather than being
        /// edited.
        /// </summary>
        [PublishIgnore]
        public Channel Channel
        {
            get { return _Channel; }
            set { _Channel = value; }
        }

        public Int32 Gain
        {
            get
            {
                return _Gain;
            }
            set
            {
                SetProperty(ref _Gain, value);
            }
        }

        public Int32 Zero
        {
            get
            {
                return _Zero;
            }
            set
            {
                SetProperty(ref _Zero, value);
            }
        }
        #endregion


        #region Methods
        /// <summary>
        /// Default gain 960 and zero 0; Channel is left unchanged.
        /// </summary>
        public void SetDefaultValues()
        {
            Gain = 960;
            Zero = 0;
        }

        /// <summary>
        /// Creates a new object that is a copy of the current instance.
        /// </summary>
        /// <returns>
        /// A new object that is a copy of this instance.
        /// </returns>
        public FPCalibrationItem ShallowClone()
        {
            // MemberwiseClone copies fields only, so this copy and the copying constructor may
            // differ in what they carry.
            return this.MemberwiseClone() as FPCalibrationItem;
        }
        #endregion
    }
}
