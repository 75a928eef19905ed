/*
 * Publishes a SystemLog on the event aggregator. The two channel items are handled by their
 * per-channel controls, while this class publishes the log's IntakePumpAmbientVoltage as an
 * IntakePumpAmbientVoltageChangedEvent. After EnablePublishing, any property change on the
 * SystemLog, whatever its name, publishes the current voltage again. RePublish sends the voltage
 * marked as a republish, then asks both channel controls to republish.
 */
using Belrador.MVVM.Models.Base;
using Norlanex.Infrastructure.Events;
using Prism.Events;
using System;

namespace Norlanex.Modules.SystemLog.Models.Pub
{
    internal sealed class SystemLogPublishControl : EventAggregatorBindableBase, IDisposable
    {
        private SystemLogItemPublishControl _CH1SystemLogItemPublishControl;
        private SystemLogItemPublishControl _CH2SystemLogItemPublishControl;
        private SystemLog _SystemLog;
        private bool _Disposed;

        /// <summary>
        /// The log and its channel items are read here, so the log must be non-null.
        /// </summary>
        internal SystemLogPublishControl(IEventAggregator eventAggregator, SystemLog systemLog) : base(eventAggregator)
        {
            _SystemLog = systemLog;
            _CH1SystemLogItemPublishControl = new SystemLogItemPublishControl(eventAggregator, systemLog.CH1SystemLog);
            _CH2SystemLogItemPublishControl = new SystemLogItemPublishControl(eventAggregator, systemLog.CH2SystemLog);            
        }

        internal void EnablePublishing()
        {
            _CH1SystemLogItemPublishControl.EnablePublishing();
            _CH2SystemLogItemPublishControl.EnablePublishing();
            // The log handler is attached after both channel controls are enabled.
            // SubscribeToPropertyChanged removes the handler before adding it, so repeated calls
            // do not publish each change twice.
            SubscribeToPropertyChanged();
        }

        internal void RePublish()
        {
            RaiseIntakePumpAmbientVoltageChanged(true);
            _CH1SystemLogItemPublishControl.RePublish();
            _CH2SystemLogItemPublishControl.RePublish();
        }

        private void RaiseIntakePumpAmbientVoltageChanged(bool isRepublish = false)
        {
            // A live change publishes with an empty message type, and RePublish with "Republish".
            // In both cases the filter argument is the empty string and the next argument is null.
            string messageType = "";
            if (isRepublish)
            {
                messageType = "Republish";
            }
            if (EventAggregator != null)
            {
                // Without an event aggregator nothing is published.
                EventAggregator.GetEvent<IntakePumpAmbientVoltageChangedEvent>().Publish(new IntakePumpAmbientVoltageChangedEventArgs(
                        _SystemLog.IntakePumpAmbientVoltage,
                        "",
                        null,
                        messageType));
            }
        }

        private void SubscribeToPropertyChanged()
        {
            if (_SystemLog != null)
            {
                _SystemLog.PropertyChanged -= SystemLog_PropertyChanged;
                _SystemLog.PropertyChanged += SystemLog_PropertyChanged;
            }
        }

        private void SystemLog_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            RaiseIntakePumpAmbientVoltageChanged();
        }

        private void UnsubscribeFromPropertyChanged()
        {
            if (_SystemLog != null)
            {
                _SystemLog.PropertyChanged -= SystemLog_PropertyChanged;
            }
        }

        ~SystemLogPublishControl()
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

            // Only an explicit Dispose disposes the channel controls and detaches from the log.
            // Both paths then drop every reference.
            if (disposing)
            {
                if (_CH1SystemLogItemPublishControl != null)
                {
                    _CH1SystemLogItemPublishControl.Dispose();
                }

                if (_CH2SystemLogItemPublishControl != null)
                {
                    _CH2SystemLogItemPublishControl.Dispose();
                }

                UnsubscribeFromPropertyChanged();
            }
            _CH1SystemLogItemPublishControl = null;
            _CH2SystemLogItemPublishControl = null;
            _SystemLog = null;
            _Disposed = true;
        }
    }
}
