/*
 * Bundles the per-process publishers for status, error, elapsed time, continue permission and step
 * state behind IProcessStatusPublisher. This lets one object, tagged with a process name and
 * group, report all of them. Each setter or clear call goes to the matching inner publisher, which
 * publishes its own Prism event, and the getters read the values those publishers hold. All inner
 * publishers are created in the constructor with the same aggregator, name and group, and they
 * live as long as this object.
 */
using System;
using Belrador.Common.Modules.Process;
using Belrador.Common.Modules.StepStatus.Enums;
using Prism.Events;

namespace Belrador.Common.Modules.ApplicationStatus.Publishers
{
    public sealed class ProcessStatusPublisher : IProcessStatusPublisher, IDisposable
    {

        private readonly ElapsedPublisher _ElapsedPub;
        private readonly ErrorPublisher _ErrorPub;
        private readonly StatusPublisher _StatusPub;
        private readonly StepStatePublisher _StepStatePub;
        private readonly IsContinueEnabledPublisher _IsContinueEnabledPub;
        private bool _Disposed;

        public string ProcessName { get; private set; }

        public string ProcessGroup { get; private set; }


        /// <summary>
        /// Without a process name, each inner publisher uses its one-argument constructor.
        /// ProcessName and ProcessGroup stay null here, while the step publisher reports Any for
        /// both.
        /// </summary>
        public ProcessStatusPublisher(IEventAggregator eventAggregator)
        {
            _StatusPub = new StatusPublisher(eventAggregator);
            _ErrorPub = new ErrorPublisher(eventAggregator);
            _ElapsedPub = new ElapsedPublisher(eventAggregator);
            _StepStatePub = new StepStatePublisher(eventAggregator);
            _IsContinueEnabledPub = new IsContinueEnabledPublisher(eventAggregator);
        }

        public ProcessStatusPublisher(IEventAggregator eventAggregator, string processName, string processGroup)
        {
            ProcessName = processName;
            ProcessGroup = processGroup;
            _StatusPub = new StatusPublisher(eventAggregator, processName, processGroup);
            _ErrorPub = new ErrorPublisher(eventAggregator, processName, processGroup);
            _ElapsedPub = new ElapsedPublisher(eventAggregator, processName, processGroup);
            _StepStatePub = new StepStatePublisher(eventAggregator, processName, processGroup);
            _IsContinueEnabledPub = new IsContinueEnabledPublisher(eventAggregator, processName, processGroup);
        }


        #region InterfaceImplementation

        public TimeSpan Elapsed => _ElapsedPub.Value;
        public string Error => _ErrorPub.Value;

        public string Status => _StatusPub.Value;
        public bool IsContinueEnabled => _IsContinueEnabledPub.Value;


        /// <summary>
        /// Clears the four value publishers, and each publishes its default: null text, a zero
        /// TimeSpan or false. Step state holds no stored value and is not involved.
        /// </summary>
        public void ClearAll()
        {
            ClearStatus();
            ClearError();
            ClearElapsed();
            ClearIsContinueEnabled();
        }

        private void ClearIsContinueEnabled()
        {
            _IsContinueEnabledPub.ClearValue();
        }

        public void ClearElapsed()
        {
            _ElapsedPub.ClearValue();
        }

        public void ClearError()
        {
            _ErrorPub.ClearValue();
        }

        public void ClearStatus()
        {
            _StatusPub.ClearValue();
        }

        /// <summary>
        /// Returns whether the elapsed value changed; it is published either way.
        /// </summary>
        public bool SetElapsed(TimeSpan value)
        {
            return _ElapsedPub.SetValue(value);
        }

        public bool SetError(string value)
        {
            return _ErrorPub.SetValue(value);
        }

        public void SetIsContinueEnabled(bool value)
        {
            _IsContinueEnabledPub.SetValue(value);
        }

        public bool SetStatus(string value)
        {
            return _StatusPub.SetValue(value);
        }

        /// <summary>
        /// The step calls publish directly without storing anything, so step state cannot be read
        /// back from this object.
        /// </summary>
        public void SetStepState(string id)
        {
            _StepStatePub.SetValue(id);
        }

        public void SetStepState(string id, StepStatusTypes status)
        {
            _StepStatePub.SetValue(id, status);
        }

        public void SetStepState(string id, StepStatusTypes status, string groupId)
        {
            _StepStatePub.SetValue(id, status, groupId);
        }

        #endregion InterfaceImplementation

        #region IDisposable Support

        /// <summary>
        /// The finalizer path only marks the object disposed and touches no inner publisher.
        /// </summary>
        ~ProcessStatusPublisher()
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
            // After the first call, further Dispose calls do nothing.
            if (_Disposed) return;

            // Only an explicit Dispose disposes the inner publishers, because during finalization
            // those objects may already have been collected.
            if (disposing)
            {
                _StatusPub?.Dispose();
                _ErrorPub?.Dispose();
                _ElapsedPub?.Dispose();
                _IsContinueEnabledPub?.Dispose();
            }
            _Disposed = true;
        }

        #endregion IDisposable Support
    }
}
