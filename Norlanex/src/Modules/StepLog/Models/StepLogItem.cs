/*
 * Serializable state of one channel's step log: the calibrated, current and positive-off step
 * positions, plus the time of the last log entry. Every setter goes through SetProperty, so
 * PropertyChanged is raised only when the new value differs from the old one. These notifications
 * are what the publish control relays onto the event aggregator.
 */
using Belrador.MVVM.Interfaces;
using Belrador.MVVM.Models;
using Norlanex.Infrastructure.Enums;
using Prism.Mvvm;
using System;

namespace Norlanex.Modules.StepLog.Models
{
    [Serializable, System.Xml.Serialization.XmlType(TypeName = "StepLogItem")]
    public sealed class StepLogItem : BindableBase, IStepLogItem, IFileModel<StepLogItem>
    {
        #region Constructor

        public StepLogItem()
        {
        }

        /// <summary>
        /// Values are copied through the setters. The new instance has no listeners yet, so the
        /// notifications those setters raise reach nobody.
        /// </summary>
        private StepLogItem(StepLogItem other)
        {
            CalibratedStepPosition = other.CalibratedStepPosition;
            Channel = other.Channel;
            CurrentStepPosition = other.CurrentStepPosition;
            LastLoggedTimeStamp = other.LastLoggedTimeStamp;
            PositiveOffStepPosition = other.PositiveOffStepPosition;
        }

        #endregion Constructor

        #region Fields
        private int _CalibratedStepPosition;
        private Channel _Channel;
        private int _CurrentStepPosition;
        private DateTime _LastLoggedTimeStamp;
        private int _PositiveOffStepPosition;
        private bool _Disposed;

        #endregion Fields

        #region IStepLogItem

        #region Properties

        public int CalibratedStepPosition
        {
            get { return _CalibratedStepPosition; }
            set { SetProperty(ref _CalibratedStepPosition, value); }
        }

        public Channel Channel
        {
            get { return _Channel; }
            set { SetProperty(ref _Channel, value); }
        }

        public int CurrentStepPosition
        {
            get { return _CurrentStepPosition; }
            set { SetProperty(ref _CurrentStepPosition, value); }
        }

        public DateTime LastLoggedTimeStamp
        {
            get { return _LastLoggedTimeStamp; }
            set { SetProperty(ref _LastLoggedTimeStamp, value); }
        }

        /// <summary>
        /// Reads always return 2000, whatever was stored. The setter still writes the field and
        /// raises PropertyChanged when the field's value changes. Anything that reads the property,
        /// including the copy constructor, sees 2000.
        /// </summary>
        public int PositiveOffStepPosition
        {
            get { return 2000; }
            set { SetProperty(ref _PositiveOffStepPosition, value); }
        }

        #endregion Properties

        #region Public Methods

        /// <summary>
        /// Example: after this call, LastLoggedTimeStamp is the current local time,
        /// CalibratedStepPosition is 10000 and PositiveOffStepPosition reads 2000.
        /// CurrentStepPosition and Channel keep their values.
        /// </summary>
        public void SetDefaultValues()
        {
            LastLoggedTimeStamp = DateTime.Now;
            CalibratedStepPosition = 10000;
            PositiveOffStepPosition = 2000;
        }
        #endregion Public Methods
        #endregion IStepLogItem

        #region IShallowCloneable

        public StepLogItem ShallowClone()
        {
            return new StepLogItem(this);
        }

        #endregion IShallowCloneable

        #region IDisposable
        ~StepLogItem()
        {
            Dispose(false);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// No resources are held. Dispose only sets the flag, and a disposed item stays usable.
        /// </summary>
        private void Dispose(bool disposing)
        {
            if (_Disposed)
            {
                return;
            }

            _Disposed = true;
        }

        #endregion IDisposable
    }
}
