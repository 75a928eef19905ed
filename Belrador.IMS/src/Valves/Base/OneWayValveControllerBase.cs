using System.Text;

using Belrador.IMS.RotaryValvePositions;
using Belrador.IMS.Valves.Exceptions;
using Belrador.IMS.Valves.ValveParametersBase;

namespace Belrador.IMS.Valves.Base
{
    /// <summary>
    /// Base class to operate a "One Directional" Rotary Valve.
    /// This type of Valve moves in one direction.
    /// </summary>
    /// <typeparam name="TValveParameters">The type of the valve parameters.</typeparam>
    public abstract class OneWayValveControllerBase<TValveParameters> : OneWayValveControllerBase
        where TValveParameters : ValveParametersModelBase
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="OneWayValveControllerBase{TValveParameters}" /> class.
        /// </summary>
        /// <param name="valveParameters">The valve parameters.</param>
        public OneWayValveControllerBase(TValveParameters valveParameters)
            : base(valveParameters)
        {
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets the valve parameters.
        /// </summary>
        /// <value>
        /// The valve parameters.
        /// </value>
        protected TValveParameters ValveParameters => base.ValveParameters as TValveParameters;

        #endregion
    }

    /// <summary>
    /// Base class to operate a "One Directional" Rotary Valve.
    /// This type of Valve moves in one direction.
    /// </summary>
    public abstract class OneWayValveControllerBase : ValveControllerBase
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="OneWayValveControllerBase" /> class.
        /// </summary>
        /// <param name="valveParameters">The valve parameters.</param>
        public OneWayValveControllerBase(ValveParametersModelBase valveParameters)
            : base(valveParameters)
        {
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Gets the is at position.
        /// </summary>
        /// <param name="targetPosition">The target position.</param>
        /// <param name="currentVoltage">The current voltage.</param>
        /// <returns></returns>
        public bool GetIsAtPosition(IRotaryValvePosition targetPosition, double currentVoltage)
        {
            // Arrival depends only on the position's own window test; no attempt count or timer is
            // touched here.
            if (targetPosition.GetIsVoltageWithinWindow(currentVoltage))
            {
                return true;
            }

            return false;
        }

        #endregion

        /// <summary>
        /// Logs the attempt.
        /// </summary>
        /// <param name="targetPosition">The target position.</param>
        /// <param name="currentVoltage">The current voltage.</param>
        /// <param name="attempt">The attempt.</param>
        private void LogAttempt(IRotaryValvePosition targetPosition, double currentVoltage, int attempt)
        {
            //the choice to wrap a log in message was chosen so that 
            //each attempt is logged all at once instead of appearing out of order between attempts.
            var logStreamWriter = new StringBuilder();
            // The header reads AttemptCount rather than the attempt argument, which callers pass
            // with the same value.
            logStreamWriter.AppendLine($"Attempt {AttemptCount} - Moving to position {targetPosition.DisplayName}, current voltage is {currentVoltage}");

            WriteToLog(logStreamWriter.ToString());
        }

        /// <summary>
        /// Logs the failure.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <param name="targetPosition">The target position.</param>
        /// <param name="currentVoltage">The current voltage.</param>
        /// <param name="attempt">The attempt.</param>
        private void LogFailure(string message, IRotaryValvePosition targetPosition, double currentVoltage, int attempt)
        {
            //the choice to wrap a log in message was chosen so that 
            //each attempt is logged all at once instead of appearing out of order between attempts.
            var logStreamWriter = new StringBuilder();
            logStreamWriter.AppendLine(
                $"FAILURE on Attempt {attempt} - Moving to position {targetPosition.DisplayName}, current voltage is {currentVoltage}");
            logStreamWriter.AppendLine("Message:");
            // Append, not AppendLine, so a message without a trailing newline runs straight into
            // the next header line.
            logStreamWriter.Append(message);
            logStreamWriter.AppendLine("Target position information:");
            logStreamWriter.AppendLine(targetPosition.GetInfoString());

            WriteToLog(logStreamWriter.ToString());
        }

        /// <summary>
        /// Logs the success.
        /// </summary>
        /// <param name="targetPosition">The target position.</param>
        /// <param name="currentVoltage">The current voltage.</param>
        /// <param name="attempt">The attempt.</param>
        private void LogSuccess(IRotaryValvePosition targetPosition, double currentVoltage, int attempt)
        {
            //the choice to wrap a log in message was chosen so that 
            //each attempt is logged all at once instead of appearing out of order between attempts.
            var logStreamWriter = new StringBuilder();
            logStreamWriter.AppendLine(
                $"SUCCESS on Attempt {attempt} - Moving to position {targetPosition.DisplayName}, current voltage is {currentVoltage}");
            logStreamWriter.AppendLine("Target position information:");
            logStreamWriter.AppendLine(targetPosition.GetInfoString());

            WriteToLog(logStreamWriter.ToString());
        }

        /// <summary>
        /// Moves the valve toward the target position and checks whether it has arrived.
        /// </summary>
        /// <param name="targetPosition">The target position.</param>
        /// <param name="currentVoltage">The current voltage.</param>
        /// <returns></returns>
        /// <exception cref="RotaryValveException"></exception>
        public bool MoveThenPollForSuccess(
            IRotaryValvePosition targetPosition,
            double currentVoltage)
        {
            // While the delay since the last move is still running, the voltage may be stale, so
            // no check or move happens.
            if (IsCycling)
            {
                StatusMessage = CyclingMessage;

                return false;
            }

            // Success is checked before counting an attempt, so a valve already in place reports
            // success without moving.
            if (targetPosition.GetIsVoltageWithinWindow(currentVoltage))
            {
                LogSuccess(targetPosition, currentVoltage, AttemptCount);
                Reset();
                StatusMessage = "Success - Valve at target position";

                return true;
            }

            //Check for max attempts, once the last move has settled and missed.
            if (AttemptCount >= ValveParameters.MaxAttemptsCount)
            {
                // The count is captured before Reset clears AttemptCount, so the log and exception
                // report the real number of attempts.
                byte count = AttemptCount;
                // Reset runs before the throw so a later call starts afresh with zero attempts and
                // a stopped timer; the message is set after it, so the operator reads why.
                Reset();
                StatusMessage = $"Max Attempts Exceeded. RV:{currentVoltage}";
                LogFailure(StatusMessage, targetPosition, currentVoltage, count);
                throw new RotaryValveException(
                    StatusMessage,
                    ValveParameters.Name,
                    currentVoltage,
                    targetPosition.TargetVoltage,
                    targetPosition.PositionAsString, count);
            }

            // The attempt is counted before logging so the first move is logged as attempt 1.
            IncrementAttempt();
            LogAttempt(targetPosition, currentVoltage, AttemptCount);

            // Steps come from the voltage gap, so each retry corrects from the newest reading
            // rather than repeating a fixed move.
            MoveValveXSteps(GetStepsToMove(targetPosition.TargetVoltage, currentVoltage));

            // The timer starts after the command is sent, so the settle delay is measured from the
            // move.
            StartCycleTimer();

            return false;
        }
    }
}
