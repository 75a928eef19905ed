/*
 * Base for single process steps on a channel. Each step holds a shared parameter object that
 * carries values from one step to the next, such as CS1200 direction and step count, flow readings
 * and the time of the last error. It routes status and errors either through the step-mode path,
 * where an error stays visible for at least three seconds before ClearExpiredStepError removes it,
 * or through the plain path. The generic subclass only retypes the parameters for derived steps.
 */
using System;

using System.Diagnostics;
using System.Media;

using Belrador.Logging;
using Norlanex.Infrastructure.Enums;
using Norlanex.Infrastructure.Events;
using Norlanex.Models.Core.Base;
using Norlanex.Infrastructure.Process.Parameters;
using BelradorFP.Enums;
using BelradorFP.Events.FlowRate;
using BelradorFP.Events.StepStatus;

namespace Norlanex.Infrastructure.Process.Steps.Base
{
    internal abstract class StepBase<TParameters> : StepBase
        where TParameters: ProcessParametersBase
    {
        public StepBase(CoreChannelBase core, TParameters parameters)
            :base(core, parameters)
        {
        }

        internal TParameters Parameters
        {
            // The constructor only takes a TParameters, so this cast returns the same object with
            // its specific type.
            get { return base.Parameters as TParameters; }
        }
    }

    internal abstract class StepBase: CoreChannelBase
    {
        private const double MINIMUM_SECONDS_ERROR_VISIBLE = 3.0;

        /// <summary>
        /// parameters is read to supply the publisher to the base, so a null value throws.
        /// </summary>
        internal StepBase(CoreChannelBase core, ProcessParametersBase parameters)
            : base(core, parameters.ProcessStatusPublisher)
        {
            Parameters = parameters;
        }

        protected override bool Start()
        {
            ClearStatusAndError();
            return base.Start();
        }

        protected void PlayAlertSound()
        {
            SystemSounds.Exclamation.Play();
        }

        internal ProcessParametersBase Parameters { get; private set; }

        private double _SecondsElapsedFromLastErrorMessage
        {
            // Measured from TimeOfLastErrorMessage, which SetStepError stamps.
            get { return DateTimeOffset.UtcNow.Subtract(Parameters.TimeOfLastErrorMessage).TotalSeconds; }
        }

        protected void ClearExpiredStepError()
        {
            if (Parameters.IsStepStatusAndError == false) { return; }

            // Example: an error stamped at t = 0 survives a check at t = 2.5 s and is cleared by
            // one at t = 3 s or later.
            if (_SecondsElapsedFromLastErrorMessage < MINIMUM_SECONDS_ERROR_VISIBLE) { return; }

            ClearStepError();
        }

        protected void ClearStatusAndError()
        {
            // In step mode, the status is cleared along with any expired error. In plain mode only
            // the status is cleared, and any error remains.
            if (Parameters.IsStepStatusAndError) 
            { 
                ClearStepStatusAndError();
                return;
            }
            ClearStatus();
        }

        protected void ClearStepError()
        {
            ClearError();
        }

        protected void ClearStepStatus()
        {
            ClearStatus();
        }

        protected void ClearStepStatusAndError()
        {
            if (Parameters.IsStepStatusAndError == false) { return; }
            ClearStepStatus();
            ClearExpiredStepError();
        }

        protected override void OnErrorThrown(Exception ex)
        {
            HandleError(ex);
        }

        protected virtual void HandleError(Exception ex)
        {
            DebugLog.WriteToLog(LogDirectory, ex);
            SetError(ex.Message);
            IsErrored = true;
        }

        /// <summary>
        /// Stamps the error time through SetStepError, so the message is kept from
        /// ClearExpiredStepError for three seconds; HandleError sets the error without that stamp.
        /// </summary>
        protected void HandleStepError(Exception ex)
        {
            DebugLog.WriteToLog(LogDirectory, ex);
            SetStepError(ex.Message);
            IsErrored = true;
        }

        protected override void OnTickBeginning()
        {
            SendLinkActive();
        }

        protected void RaiseResetPositiveOffVerification()
        {
            // Events are skipped when no aggregator is attached. The flow-rate and skip-visibility
            // events identify the channel by ChannelId, while this one uses ChannelName.
            if (EventAggregator == null) { return; }

            EventAggregator.GetEvent<ResetPositiveOffVerificationEvent>().Publish(new ResetPositiveOffVerificationEventArgs(true, ChannelName));
        }

        protected void SetCS1200TargetPosition(int targetPosition)
        {
            // Bounds are inclusive, so 0 and MaxStepPosition are both accepted. Example: current
            // 500 and target 320 give Close and 180 steps. Equal positions give None and 0 steps,
            // which AdjustCS1200 treats as nothing to move.
            if (targetPosition < 0 || targetPosition > FlowProfessor.MaxStepPosition) { throw new ArgumentOutOfRangeException("targetPosition", "Target position is outside of the valid step range"); }

            if (FlowProfessor.CurrentStepPosition > targetPosition)
            {
                Parameters.NextMoveDirection = CS1200SpinDirections.Close;
            }
            else if (FlowProfessor.CurrentStepPosition < targetPosition)
            {
                Parameters.NextMoveDirection = CS1200SpinDirections.Open;
            }
            else
            {
                Parameters.NextMoveDirection = CS1200SpinDirections.None;
            }

            Parameters.CS1200StepsToMove = Math.Abs(FlowProfessor.CurrentStepPosition - targetPosition);
        }

        protected void SetFlowRate(double value)
        {
            // Publishes the value for display before storing it; SetRawFlowRate only stores.
            RaiseDisplayFlowRateChanged(value);
            Parameters.LastRecordedFlowRate = value;
        }

        protected void SetRawFlowRate(double value)
        {
            Parameters.LastRawRecordedFlowRate = value;
        }

        protected void SetIsSkipVisible(bool value)
        {
            if (EventAggregator == null) { return; }

            EventAggregator.GetEvent<IsSkipVisibleChangedEvent>().Publish(new IsSkipVisibleChangedEventArgs(value, ChannelId));
        }

        protected void SetStepError(string value)
        {
            Parameters.TimeOfLastErrorMessage = DateTimeOffset.UtcNow;
            SetError(value);
        }

        protected void SetStepStatus(string value)
        {
            SetStatus(value);
        }

        private void RaiseDisplayFlowRateChanged(double value)
        {
            if (EventAggregator == null) { return; }

            EventAggregator.GetEvent<FlowRateDisplayChangedEvent>().Publish(new FlowRateDisplayChangedEventArgs(value, ChannelId));
        }
    }
}
