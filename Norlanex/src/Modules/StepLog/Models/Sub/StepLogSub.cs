/*
 * Combines the two event-fed channel mirrors into one IStepLog. Each of their property changes is
 * raised again as this object's PropertyChanged, named by the channel's display name, a colon and
 * the property name. The step log view model reads that prefix to learn which channel changed. The
 * mirrors are updated on a background thread, so these notifications arrive there as well.
 * Subscription happens once in the constructor and is undone in Dispose.
 */
using Belrador.MVVM.Models.Base;
using Norlanex.Infrastructure.Enums;
using Norlanex.Infrastructure.Extensions;
using Prism.Events;
using System;
using System.ComponentModel;

namespace Norlanex.Modules.StepLog.Models.Sub
{
    public sealed class StepLogSub : EventAggregatorBindableBase, Models.IStepLog
    {
        #region Constructor

        internal StepLogSub(IEventAggregator eventAggregator)
            : base(eventAggregator)
        {
            CH1StepLog = new StepLogItemSub(eventAggregator, Channel.One);
            CH2StepLog = new StepLogItemSub(eventAggregator, Channel.Two);

            SubscribeToPropertyChangedEvents();
        }

        #endregion Constructor

        #region IStepLog Interface

        #region Properties

        /// <summary>
        /// The setter is private, so the instances are fixed at construction and cleared only on
        /// disposal.
        /// </summary>
        public StepLogItemSub CH1StepLog
        {
            get;
            private set;
        }

        public StepLogItemSub CH2StepLog
        {
            get;
            private set;
        }

        IStepLogItem Models.IStepLog.CH1StepLog => CH1StepLog;

        IStepLogItem Models.IStepLog.CH2StepLog => CH2StepLog;

        #endregion Properties

        #endregion IStepLog Interface

        #region Methods

        /// <summary>
        /// Example: a CurrentStepPosition change on the channel two mirror is raised as channel
        /// two's display name followed by ":CurrentStepPosition". Senders of any other type are
        /// ignored.
        /// </summary>
        private void StepLogItem_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var stepLogItemSub = sender as StepLogItemSub;

            if (stepLogItemSub != null)
            {
                RaisePropertyChanged($"{stepLogItemSub.Channel.GetDisplayName()}:{e.PropertyName}");
            }
        }
        #endregion Methods

        #region Fields
        private bool _IsSubscribed;
        private bool _Disposed;

        #endregion Fields

        #region PropertyChanged Subscribe And Unsubscribe

        private void SubscribeToPropertyChangedEvents()
        {
            // The flag keeps the handler from being attached twice, which would raise every change
            // twice.
            if (_IsSubscribed)
            {
                return;
            }

            if (CH1StepLog != null)
            {
                CH1StepLog.PropertyChanged += StepLogItem_PropertyChanged;
            }

            if (CH2StepLog != null)
            {
                CH2StepLog.PropertyChanged += StepLogItem_PropertyChanged;
            }

            _IsSubscribed = true;
        }

        /// <summary>
        /// This must run before the mirrors are cleared, because it needs their references to
        /// detach the handler.
        /// </summary>
        private void UnsubscribeToPropertyChangedEvents()
        {
            if (!_IsSubscribed)
            {
                return;
            }
            if (CH1StepLog != null)
            {
                CH1StepLog.PropertyChanged -= StepLogItem_PropertyChanged;
            }
            if (CH2StepLog != null)
            {
                CH2StepLog.PropertyChanged -= StepLogItem_PropertyChanged;
            }
            _IsSubscribed = false;
        }

        #endregion PropertyChanged Subscribe And Unsubscribe

        #region IDisposable
        ~StepLogSub()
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
            if (!_Disposed)
            {
                // Only an explicit Dispose detaches and disposes the channel mirrors. The
                // finalizer path just drops the references.
                if (disposing)
                {
                    UnsubscribeToPropertyChangedEvents();

                    if (CH1StepLog != null)
                    {
                        CH1StepLog.Dispose();
                    }
                    if (CH2StepLog != null)
                    {
                        CH2StepLog.Dispose();
                    }
                }
                CH1StepLog = null;
                CH2StepLog = null;
                _Disposed = true;
            }
        }
        #endregion IDisposable
    }
}
