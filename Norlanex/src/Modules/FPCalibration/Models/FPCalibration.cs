/*
 * Holds the calibration record for two channels, saved as XML under the type name
 * FlowProfessorCalibrationData: one FPCalibrationItem per channel plus an atmospheric pressure in
 * psia. Values come from a file load through the empty constructor, or from SetDefaultValues,
 * which asks the factory for a default item per channel. ShallowClone goes through the copy
 * constructor, which builds new item objects rather than sharing the source's. Dispose drops both
 * item references.
 */
using System;
using System.Xml.Serialization;
using Belrador.MVVM.Attributes;
using Belrador.MVVM.Interfaces;
using Belrador.MVVM.Models;
using Norlanex.Infrastructure.Enums;
using Prism.Mvvm;

namespace Norlanex.Modules.FPCalibration.Models
{
    [Serializable(), XmlType(TypeName = "FlowProfessorCalibrationData")]
    public sealed class FPCalibration : BindableBase, IFPCalibration, IFileModel<FPCalibration>, IShallowCloneable<FPCalibration>, IDisposable
    {
        #region Fields
        private double _AtmospherePsia;
        private FPCalibrationItem _FP1Calibration;
        private FPCalibrationItem _FP2Calibration;
        #endregion
        

        #region Constructors
        /// <summary>
        /// Used by Model.Load()
        /// </summary>
        public FPCalibration()
        {
            // Need an empty constructor to call from file model load
        }

        /// <summary>
        /// Used by Model.ShallowClone()
        /// </summary>
        /// <param name="copyFrom"></param>
        internal FPCalibration(IFPCalibration copyFrom)
        {
            // Each channel gets a new item built from the source's item, so the clone and the
            // source never hold the same item object; the pressure is copied as a plain double.
            this.FP1Calibration = new FPCalibrationItem(copyFrom.FP1Calibration);
            this.FP2Calibration = new FPCalibrationItem(copyFrom.FP2Calibration);
            this.AtmospherePsia = copyFrom.AtmospherePsia;
        }
        #endregion


        #region Properties
        /// <summary>
        /// Only this property raises change notification through SetProperty; the two item setters
        /// below assign silently, so replacing an item does not notify bindings.
        /// </summary>
        public double AtmospherePsia
        {
            get
            {
                return _AtmospherePsia;
            }
            set
            {
                SetProperty(ref _AtmospherePsia, value);
            }
        }

        [PublishIgnore]
        public FPCalibrationItem FP1Calibration
        {
            get { return _FP1Calibration; }
            set { _FP1Calibration = value; }
        }

        [PublishIgnore]
        public FPCalibrationItem FP2Calibration
        {
            get { return _FP2Calibration; }
            set { _FP2Calibration = value; }
        }

        /// <summary>
        /// The explicit interface members return the same item objects typed as IFPCalibrationItem,
        /// and are read-only through the interface.
        /// </summary>
        IFPCalibrationItem IFPCalibration.FP2Calibration
        {
            get { return FP2Calibration; }
        }

        IFPCalibrationItem IFPCalibration.FP1Calibration
        {
            get { return FP1Calibration; }
        }
        #endregion

        #region IDisposable member vars
        private bool _Disposed = false;
        #endregion


        #region Methods
        public void SetDefaultValues()
        {
            // The factory sets each item's Channel and then calls its SetDefaultValues, so both
            // channels start at gain 960 and zero 0.
            FP1Calibration = FPCalibrationItemFactory.CreateDefault(Channel.One);
            FP2Calibration = FPCalibrationItemFactory.CreateDefault(Channel.Two);
            AtmospherePsia = 14.7;
        }

        /// <summary>
        /// Creates a new object that is a copy of the current instance.
        /// </summary>
        /// <returns>
        /// A new object that is a copy of this instance.
        /// </returns>
        public FPCalibration ShallowClone()
        {
            return new FPCalibration(this);
        }
        #endregion

        
        #region IDisposable
        ~FPCalibration()
        {
            Dispose(false);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// The finalizer and Dispose both end here; the flag makes any later call return at once,
        /// and after the first call both item properties read null.
        /// </summary>
        private void Dispose(bool disposing)
        {
            if (this._Disposed)
            {
                return;
            }

            FP1Calibration = null;
            FP2Calibration = null;

            this._Disposed = true;
        }
        #endregion
    }
}
