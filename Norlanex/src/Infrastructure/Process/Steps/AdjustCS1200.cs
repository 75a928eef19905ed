/*
 * Drives the channel's CS1200 motor by the step count and direction already held in the
 * parameters, and treats the move as done once enough time has passed rather than waiting for any
 * reply. The first tick sends the open or close command and starts a stopwatch. Later ticks only
 * refresh the progress message until the computed wait or the 120 s cap is reached. Finish moves
 * the requested count into LastCS1200StepsMoved and zeroes it, so a later AdjustCS1200 built on
 * the same parameters won't repeat the move.
 */
using System;

using System.Diagnostics;

using Belrador.Common.Utils;
using Norlanex.Infrastructure.Process.Parameters;
using Norlanex.Models.Core.Base;
using Norlanex.Infrastructure.Process.Steps.Base;
using BelradorFP.Enums;
using BelradorFP.Events.StepStatus;
using BelradorFP.Modules.RX63N;

namespace Norlanex.Infrastructure.Process.Steps
{
    internal sealed class AdjustCS1200 : StepBase<ProcessParametersBase>
    {
        private const double MAX_SECS_MOTOR_BUSY = 120.0;
        private const double SECS_PER_STEP = 0.0042;

        private readonly BelradorStopwatch _MotorMoveStopwatch = new BelradorStopwatch();
        private readonly double _SecondsToWait;
        private readonly bool _DisplayStatusMessage;
        private readonly bool _CanMove;

        /// <summary>
        /// Direction and step count are read here, once, so they must be set in the parameters
        /// before the step is built; changing them afterwards doesn't change this run. At 0.0042 s
        /// per step, 1000 steps gives a 4.2 s wait.
        /// </summary>
        public AdjustCS1200(CoreChannelBase core, ProcessParametersBase parameters, bool displayStatusMessage = true)
            : base(core, parameters)
        {
            _DisplayStatusMessage = displayStatusMessage;
            IsTimeOutEnabled = false; //We use the secondsToWait for exit
            _CanMove = GetCanMove();
            _SecondsToWait = Parameters.CS1200StepsToMove * SECS_PER_STEP;
        }

        private double GetSecondsToWait(int stepsToMove)
        {
            double result = stepsToMove * SECS_PER_STEP;
            if (result < 1d) { result = 1d; }
            return result;
        }

        protected override bool Start()
        {
            ClearStatusAndError();
            SetStatus("Waiting for motor to begin...");
            return base.Start();
        }

        protected override void Tick()
        {
            // Runs on each tick so a step-mode error fades after its minimum visible time, even
            // while the motor is still moving.
            ClearExpiredStepError();

            if (_CanMove == false)
            {
                StopTimer();
                return;
            }

            // This only cuts the move short when the computed wait exceeds 120 s, which takes more
            // than about 28,571 steps.
            if (GetIsMotorBusyDurationTooLong())
            {
                StopTimer();
                return;
            }

            StartMotorIfNecessary();

            DisplayMotorMovementMessage();

            if (_MotorMoveStopwatch.Elapsed.TotalSeconds < _SecondsToWait) { return; }

            // Shown once more so the final message carries the elapsed time at completion.
            DisplayMotorMovementMessage();
            StopTimer();
        }

        protected override bool Finish()
        {
            ClearStepError();
            RaiseResetPositiveOffVerification();
            ResetCalibrationValues(true);
            return base.Finish();
        }

        protected override void OnErrorThrown(Exception ex)
        {
            // Zeroes the pending steps but, unlike Finish, leaves LastCS1200StepsMoved unchanged.
            ResetCalibrationValues(false);
            if (Parameters.IsStepStatusAndError)
            {
                HandleStepError(ex);
                return;
            }
            HandleError(ex);
        }

        private void SetStatusIfAble(string value)
        {
            // With status messages turned off, progress updates are dropped. Otherwise they go to
            // the step status or the general status, depending on IsStepStatusAndError.
            if (_DisplayStatusMessage == false) { return; }
            if (Parameters.IsStepStatusAndError)
            {
                SetStepStatus(value);
                return;
            }
            SetStatus(value);
        }

        private void DisplayMotorMovementMessage()
        {
            string motorMoveDirectionText = Parameters.NextMoveDirection.ToString();
            SetStatusIfAble(string.Format("{0} CS1200 {1} steps...\rWaiting: {2} secs Elapsed: {3} secs", new object[] { motorMoveDirectionText, Parameters.CS1200StepsToMove, _SecondsToWait.ToString("N0"), _MotorMoveStopwatch.Elapsed.TotalSeconds.ToString("N0") }));
        }

        private bool GetCanMove()
        {
            if (Parameters.NextMoveDirection == CS1200SpinDirections.None) { return false; }
            if (Parameters.CS1200StepsToMove <= 0) { return false; }
            return true;
        }

        private bool GetIsMotorBusyDurationTooLong()
        {
            if (_MotorMoveStopwatch.Elapsed.TotalSeconds > MAX_SECS_MOTOR_BUSY) { return true; }
            return false;
        }

        private void ResetCalibrationValues(bool logSteps)
        {
            if (logSteps)
            {
                Parameters.LastCS1200StepsMoved = Parameters.CS1200StepsToMove;
            }
            Parameters.CS1200StepsToMove = 0;
        }

        private void StartMotorIfNecessary()
        {
            // The stopwatch only runs after the first command, so the motor is commanded once per
            // step.
            if (_MotorMoveStopwatch.IsRunning == false)
            {
                switch (Parameters.NextMoveDirection)
                {
                    case CS1200SpinDirections.Open:
                        ((RX63NController)FlowProfessor).SpinMotorOpen(Parameters.CS1200StepsToMove);
                        break;
                    case CS1200SpinDirections.Close:
                        ((RX63NController)FlowProfessor).SpinMotorClose(Parameters.CS1200StepsToMove);
                        break;
                }
            }

            _MotorMoveStopwatch.RestartIfNotRunning();
        }
    }
}
