/*
 * Serializable container for the two channel step log items, used as the file model that is saved
 * and loaded as a whole. ShallowClone copies each item into a new StepLogItem. SetDefaultValues
 * replaces both items with factory defaults, and Dispose disposes both.
 */
using Belrador.MVVM.Interfaces;
using Belrador.MVVM.Models;
using Norlanex.Infrastructure.Enums;
using Prism.Mvvm;
using System;

namespace Norlanex.Modules.StepLog.Models
{
    [Serializable, System.Xml.Serialization.XmlType(TypeName = "StepLog")]
    public sealed class StepLog : BindableBase, IStepLog, IFileModel<StepLog>
    {
        #region Constructor

        public StepLog()
        {
        }

        /// <summary>
        /// Both channel items must be non-null, since each one is cloned. The clone shares no item
        /// with its source.
        /// </summary>
        private StepLog(StepLog other)
        {
            CH1StepLog = other.CH1StepLog.ShallowClone();
            CH2StepLog = other.CH2StepLog.ShallowClone();
        }

        #endregion Constructor

        #region Fields

        private StepLogItem _CH1StepLog;
        private StepLogItem _CH2StepLog;
        private bool _Disposed;

        #endregion Fields

        #region IStepLog

        #region Properties

        /// <summary>
        /// This is a plain setter with no change notification. Replacing a channel item is not
        /// announced, so anything attached to the old item stays attached to it.
        /// </summary>
        public StepLogItem CH1StepLog
        {
            get { return _CH1StepLog; }
            set { _CH1StepLog = value; }
        }

        public StepLogItem CH2StepLog
        {
            get { return _CH2StepLog; }
            set { _CH2StepLog = value; }
        }

        IStepLogItem IStepLog.CH1StepLog => CH1StepLog;

        IStepLogItem IStepLog.CH2StepLog => CH2StepLog;

        #endregion Properties

        #region Public Methods

        public void SetDefaultValues()
        {
            // Channels One and Two get fresh items with the factory defaults: the current time and
            // a calibrated position of 10000.
            CH1StepLog = StepLogItemFactory.CreateDefault(Channel.One);
            CH2StepLog = StepLogItemFactory.CreateDefault(Channel.Two);
        }

        #endregion Public Methods

        #endregion IStepLog

        #region IShallowCloneable

        public StepLog ShallowClone()
        {
            return new StepLog(this);
        }
        #endregion IShallowCloneable

        #region IDisposable
        ~StepLog()
        {
            Dispose(false);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        private void Dispose(bool disposing)
        {
            if (_Disposed)
            {
                return;
            }

            // Items are disposed and cleared only on an explicit Dispose. The finalizer path only
            // marks the instance as disposed.
            if (disposing)
            {
                if (CH1StepLog != null)
                {
                    CH1StepLog.Dispose();
                    CH1StepLog = null;
                }
                if (CH2StepLog != null)
                {
                    CH2StepLog.Dispose();
                    CH2StepLog = null;
                }
            }
            _Disposed = true;
        }

        #endregion IDisposable
    }
}
