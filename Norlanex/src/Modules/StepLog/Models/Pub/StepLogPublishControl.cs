/*
 * Publishes both channels of a StepLog by pairing an item publish control with each channel item.
 * EnablePublishing and RePublish are forwarded to both controls, channel one first. The StepLog
 * and both its channel items must be set when this is built, because each item control reads its
 * item's Channel in its constructor.
 */
using Belrador.MVVM.Models.Base;
using Prism.Events;
using System;

namespace Norlanex.Modules.StepLog.Models.Pub
{
    internal sealed class StepLogPublishControl : EventAggregatorBindableBase, IDisposable
    {
        private readonly StepLogItemPublishControl _CH1StepLogPublishControl;
        private readonly StepLogItemPublishControl _CH2StepLogPublishControl;
        private StepLog _StepLog;
        private bool _Disposed;

        internal StepLogPublishControl(IEventAggregator eventAggregator, StepLog stepLog)
            : base(eventAggregator)
        {
            _StepLog = stepLog;
            _CH1StepLogPublishControl = new StepLogItemPublishControl(eventAggregator, stepLog.CH1StepLog);
            _CH2StepLogPublishControl = new StepLogItemPublishControl(eventAggregator, stepLog.CH2StepLog);
        }

        internal void EnablePublishing()
        {
            _CH1StepLogPublishControl.EnablePublishing();
            _CH2StepLogPublishControl.EnablePublishing();
        }

        /// <summary>
        /// Current values are sent whether or not EnablePublishing has been called.
        /// </summary>
        internal void RePublish()
        {
            _CH1StepLogPublishControl.RePublish();
            _CH2StepLogPublishControl.RePublish();
        }

        ~StepLogPublishControl()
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

            // The child controls are disposed, and so detached from their items, only on an
            // explicit Dispose. The finalizer path only clears the StepLog reference.
            if (disposing)
            {
                if (_CH1StepLogPublishControl != null)
                {
                    _CH1StepLogPublishControl.Dispose();
                }

                if (_CH2StepLogPublishControl != null)
                {
                    _CH2StepLogPublishControl.Dispose();
                }
            }
            _StepLog = null;
            _Disposed = true;
        }
    }
}
