using System;
using System.Text;

using Belrador.IMS.Enums;
using Belrador.IMS.Valves.Exceptions;
using Belrador.IMS.Valves.TwoWayValves;

namespace Belrador.IMS.Valves.Base
{
    /// <summary>
    /// Base class to operator a "Two Directional" Rotary Valve.
    /// This type of Valve has three positions, an upper one, center (off), and a lower one.
    /// </summary>
    public abstract class TwoWayValveControllerBase : ValveControllerBase<TwoWayValveParametersModel>
    {
        #region Fields

        private double _LowerFlowVoltage;
        private double _LowerOffVoltage;
        private double _LowerStallVoltage;
        private double _TargetLower;
        private double _TargetOff;
        private double _TargetUpper;
        private double _UpperFlowVoltage;
        private double _UpperOffVoltage;
        private double _UpperStallVoltage;

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="TwoWayValveControllerBase" /> class.
        /// </summary>
        /// <param name="valveParameters">The valve parameters.</param>
        public TwoWayValveControllerBase(TwoWayValveParametersModel valveParameters)
            : base(valveParameters)
        {
            // Backlash is set first so validation can replace a non-positive value;
            // it is stored as configured so the 18000 fallback can apply.
            BackLashOffset = valveParameters.BackLashOffset;

            LowerFlowVoltage = valveParameters.LowerFlowVoltage;
            LowerOffVoltage = valveParameters.LowerOffVoltage;
            LowerStallVoltage = valveParameters.LowerStallVoltage;
            TargetLower = valveParameters.TargetLower;
            TargetUpper = valveParameters.TargetUpper;
            TargetOff = valveParameters.TargetOff;
            UpperFlowVoltage = valveParameters.UpperFlowVoltage;
            UpperOffVoltage = valveParameters.UpperOffVoltage;
            UpperStallVoltage = valveParameters.UpperStallVoltage;

            ValidateTwoWayValveParameters();
        }

        #endregion

        #region Private Methods

        private void ValidateTwoWayValveParameters()
        {
            // BackLashOffset holds the configured value as given when this runs.
            if (BackLashOffset <= 0)
            {
                SetBackLashOffset(18000);
            }
        }

        #endregion

        #region Properties

        /// <summary>
        /// The number of steps to turn before reversing the direction of the valve.
        /// </summary>
        public int BackLashOffset { get; private set; }

        /// <summary>
        /// Set the BackLash Offset Value.
        /// </summary>
        /// <param name="offset"></param>
        public void SetBackLashOffset(int offset)
        {
            // Clamped so the offset is always at least one step.
            if (offset < 1)
            {
                offset = 1;
            }

            BackLashOffset = offset;
        }

        /// <summary>
        /// Gets or sets the lower flow voltage.
        /// </summary>
        /// <value>
        /// The lower flow voltage.
        /// </value>
        public double LowerFlowVoltage
        {
            get { return _LowerFlowVoltage; }
            set { SetProperty(ref _LowerFlowVoltage, value); }
        }

        /// <summary>
        /// Gets or sets the lower off voltage.
        /// </summary>
        /// <value>
        /// The lower off voltage.
        /// </value>
        public double LowerOffVoltage
        {
            get { return _LowerOffVoltage; }
            set { SetProperty(ref _LowerOffVoltage, value); }
        }

        /// <summary>
        /// Gets or sets the lower stall voltage.
        /// </summary>
        /// <value>
        /// The lower stall voltage.
        /// </value>
        public double LowerStallVoltage
        {
            get { return _LowerStallVoltage; }
            set { SetProperty(ref _LowerStallVoltage, value); }
        }

        /// <summary>
        /// Gets or sets the target lower.
        /// </summary>
        /// <value>
        /// The target lower.
        /// </value>
        public double TargetLower
        {
            get { return _TargetLower; }
            set { SetProperty(ref _TargetLower, value); }
        }

        /// <summary>
        /// Gets or sets the target off.
        /// </summary>
        /// <value>
        /// The target off.
        /// </value>
        public double TargetOff
        {
            get { return _TargetOff; }
            set { SetProperty(ref _TargetOff, value); }
        }

        /// <summary>
        /// Gets or sets the target upper.
        /// </summary>
        /// <value>
        /// The target upper.
        /// </value>
        public double TargetUpper
        {
            get { return _TargetUpper; }
            set { SetProperty(ref _TargetUpper, value); }
        }

        /// <summary>
        /// Gets or sets the upper flow voltage.
        /// </summary>
        /// <value>
        /// The upper flow voltage.
        /// </value>
        public double UpperFlowVoltage
        {
            get { return _UpperFlowVoltage; }
            set { SetProperty(ref _UpperFlowVoltage, value); }
        }

        /// <summary>
        /// Gets or sets the upper off voltage.
        /// </summary>
        /// <value>
        /// The upper off voltage.
        /// </value>
        public double UpperOffVoltage
        {
            get { return _UpperOffVoltage; }
            set { SetProperty(ref _UpperOffVoltage, value); }
        }

        /// <summary>
        /// Gets or sets the upper stall voltage.
        /// </summary>
        /// <value>
        /// The upper stall voltage.
        /// </value>
        public double UpperStallVoltage
        {
            get { return _UpperStallVoltage; }
            set { SetProperty(ref _UpperStallVoltage, value); }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Gets the target voltage.
        /// </summary>
        /// <param name="position">The position.</param>
        /// <returns></returns>
        public double? GetTargetVoltage(TwoWayValvePositions position)
        {
            // Unknown or any other value has no target and gives null, which SetValvePosition
            // treats as nothing to do.
            switch (position)
            {
                case TwoWayValvePositions.UpperVoltage:
                    return TargetUpper;
                case TwoWayValvePositions.Off:
                    return TargetOff;
                case TwoWayValvePositions.LowerVoltage:
                    return TargetLower;
                default:
                    return null;
            }
        }

        #endregion

        /// <summary>
        /// Logs the attempt.
        /// </summary>
        /// <param name="position">The position.</param>
        /// <param name="currentVoltage">The current voltage.</param>
        /// <param name="attempt">The attempt.</param>
        private void LogAttempt(TwoWayValvePositions position, double currentVoltage, int attempt)
        {
            //the choice to wrap a log in message was chosen so that 
            //each attempt is logged all at once instead of appearing out of order between attempts.
            var logStreamWriter = new StringBuilder();
            logStreamWriter.AppendLine($"Attempt {AttemptCount} - Moving to position {GetPositionName(position)}, current voltage is {currentVoltage}");

            WriteToLog(logStreamWriter.ToString());
        }

        /// <summary>
        /// Logs the failure.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <param name="position">The position.</param>
        /// <param name="currentVoltage">The current voltage.</param>
        /// <param name="attempt">The attempt.</param>
        private void LogFailure(string message, TwoWayValvePositions position, double currentVoltage, int attempt)
        {
            //the choice to wrap a log in message was chosen so that 
            //each attempt is logged all at once instead of appearing out of order between attempts.
            var logStreamWriter = new StringBuilder();
            logStreamWriter.AppendLine(GetValveInfoString());
            logStreamWriter.AppendLine(
                $"FAILURE on Attempt {attempt} - Moving to position {GetPositionName(position)}, current voltage is {currentVoltage}");
            logStreamWriter.AppendLine("Message:");
            logStreamWriter.Append(message);
            logStreamWriter.AppendLine("Target position information:");
            logStreamWriter.AppendLine(GetPositionInfoString(position));

            WriteToLog(logStreamWriter.ToString());
        }

        /// <summary>
        /// Logs the success.
        /// </summary>
        /// <param name="position">The position.</param>
        /// <param name="currentVoltage">The current voltage.</param>
        /// <param name="attempt">The attempt.</param>
        private void LogSuccess(TwoWayValvePositions position, double currentVoltage, int attempt)
        {
            //the choice to wrap a log in message was chosen so that 
            //each attempt is logged all at once instead of appearing out of order between attempts.
            var logStreamWriter = new StringBuilder();
            logStreamWriter.AppendLine(GetValveInfoString());
            logStreamWriter.AppendLine(
                $"SUCCESS on Attempt {attempt} - Moving to position {GetPositionName(position)}, current voltage is {currentVoltage}");
            logStreamWriter.AppendLine("Target position information:");
            logStreamWriter.AppendLine(GetPositionInfoString(position));

            WriteToLog(logStreamWriter.ToString());
        }

        /// <summary>
        /// Gets the position.
        /// </summary>
        /// <param name="voltage">The voltage.</param>
        /// <returns></returns>
        public TwoWayValvePositions GetPosition(double voltage)
        {
            // Rounded to three decimals so readings at a band edge compare the same way as the
            // configured limits.
            var v = Math.Round(voltage, 3);

            // Bands are tested in order, upper first, so with overlapping limits the earlier band
            // wins.
            if (v <= UpperStallVoltage && v >= UpperFlowVoltage)
            {
                return TwoWayValvePositions.UpperVoltage;
            }

            if (v <= UpperOffVoltage && v >= LowerOffVoltage)
            {
                return TwoWayValvePositions.Off;
            }

            if (v <= LowerFlowVoltage && v >= LowerStallVoltage)
            {
                return TwoWayValvePositions.LowerVoltage;
            }

            // Readings beyond either stall limit still count as that end position, so a valve past
            // its stop is not reported as Unknown.
            if (v <= LowerStallVoltage)
            {
                return TwoWayValvePositions.LowerVoltage;
            }

            if (v >= UpperStallVoltage)
            {
                return TwoWayValvePositions.UpperVoltage;
            }

            // Unknown means the reading fell in a gap between the configured bands.
            return TwoWayValvePositions.Unknown;
        }

        /// <summary>
        /// Gets the position information string.
        /// </summary>
        /// <param name="position">The position.</param>
        /// <returns></returns>
        private string GetPositionInfoString(TwoWayValvePositions position)
        {
            return
                $"{GetPositionName(position)} - Target Volt.[{GetTargetVoltage(position)}] Lower Window[{GetLowerWindow(position)}] Upper Window[{GetUpperWindow(position)}]";
        }

        /// <summary>
        /// Gets the valve information string.
        /// </summary>
        /// <returns></returns>
        private string GetValveInfoString()
        {
            return
                $"Name[{Name}] StepsPerFullRotation[{StepsPerFullRotation}] BackLashOffset[{BackLashOffset}] Voltage Cap[{VoltageCap}] Max Attempts[{ValveParameters.MaxAttemptsCount}]";
        }

        /// <summary>
        /// Gets the name of the position.
        /// </summary>
        /// <param name="position">The position.</param>
        /// <returns></returns>
        public string GetPositionName(TwoWayValvePositions position)
        {
            switch (position)
            {
                case TwoWayValvePositions.Unknown:
                    return "Unknown";
                case TwoWayValvePositions.UpperVoltage:
                    return ValveParameters.UpperVoltageName;
                case TwoWayValvePositions.Off:
                    return "Off";
                case TwoWayValvePositions.LowerVoltage:
                    return ValveParameters.LowerVoltageName;
                // Values outside the enum also get the literal "Unknown" label.
                default:
                    return "Unknown";
            }
        }

        /// <summary>
        /// Gets the lower window.
        /// </summary>
        /// <param name="position">The position.</param>
        /// <returns></returns>
        private string GetLowerWindow(TwoWayValvePositions position)
        {
            switch (position)
            {
                case TwoWayValvePositions.UpperVoltage:
                    return UpperFlowVoltage.ToString();
                case TwoWayValvePositions.Off:
                    return LowerOffVoltage.ToString();
                case TwoWayValvePositions.LowerVoltage:
                    return LowerStallVoltage.ToString();
                default:
                    return "Unknown";
            }
        }

        /// <summary>
        /// Gets the upper window.
        /// </summary>
        /// <param name="position">The position.</param>
        /// <returns></returns>
        private string GetUpperWindow(TwoWayValvePositions position)
        {
            switch (position)
            {
                case TwoWayValvePositions.UpperVoltage:
                    return UpperStallVoltage.ToString();
                case TwoWayValvePositions.Off:
                    return UpperOffVoltage.ToString();
                case TwoWayValvePositions.LowerVoltage:
                    return LowerFlowVoltage.ToString();
                default:
                    return "Unknown";
            }
        }

        /// <summary>
        /// Gets the name of the position.
        /// </summary>
        /// <param name="voltage">The voltage.</param>
        /// <returns></returns>
        public string GetPositionName(double voltage)
        {
            var position = GetPosition(voltage);

            return GetPositionName(position);
        }

        /// <summary>
        /// Gets the is at position.
        /// </summary>
        /// <param name="position">The position.</param>
        /// <param name="voltage">The voltage.</param>
        /// <returns></returns>
        public bool GetIsAtPosition(TwoWayValvePositions position, double voltage)
        {
            return position == GetPosition(voltage);
        }

        /// <summary>
        /// Moves the valve toward the target position and checks whether it has arrived.
        /// </summary>
        /// <param name="targetPosition">The target position.</param>
        /// <param name="currentVoltage">The current voltage.</param>
        /// <returns></returns>
        /// <exception cref="Belrador.IMS.Valves.Exceptions.RotaryValveException"></exception>
        public bool MoveThenPollForSuccess(TwoWayValvePositions targetPosition, double currentVoltage)
        {
            //Check for max attempts.
            if (AttemptCount >= ValveParameters.MaxAttemptsCount)
            {
                // Captured before Reset clears the attempt count so the log and exception show the
                // count reached.
                byte count = AttemptCount;
                string message = $"Max Attempts[{ValveParameters.MaxAttemptsCount}] Exceeded. RV:{currentVoltage}";
                LogFailure(message, targetPosition, currentVoltage, count);
                Reset();
                StatusMessage = message;
                throw new RotaryValveException(
                    message,
                    ValveParameters.Name,
                    currentVoltage,
                    GetTargetVoltage(targetPosition).GetValueOrDefault(),
                    GetPositionName(targetPosition), count);
            }

            if (IsCycling)
            {
                StatusMessage = CyclingMessage;

                return false;
            }

            // This both checks arrival and, when not there, sends the move command, so the timer
            // below always follows a move.
            if (SetValvePosition(targetPosition, currentVoltage))
            {
                LogSuccess(targetPosition, currentVoltage, AttemptCount);
                Reset();
                StatusMessage = "Success - Valve at target position";

                return true;
            }

            // Unlike the one-way valve, the timer starts before the attempt is counted; the move
            // has already been sent inside SetValvePosition.
            StartCycleTimer();
            IncrementAttempt();
            LogAttempt(targetPosition, currentVoltage, AttemptCount);

            return false;
        }

        /// <summary>
        /// Requires the back lash offset.
        /// </summary>
        /// <param name="stepsToMove">The steps to move.</param>
        /// <returns></returns>
        private bool RequiresBackLashOffset(long stepsToMove)
        {
            //don't waste time looping if zero steps.
            if (stepsToMove == 0)
            {
                return false;
            }

            //don't double up if being used for the first time.
            if (LastMoveDirection == 0)
            {
                return false;
            }

            //if the last move direction is the same it doesn't require another offset.
            if (LastMoveDirection == GetMoveDirection(stepsToMove))
            {
                return false;
            }

            //the reversal offset is equal to the steps it would have moved.
            if (Math.Abs(stepsToMove) <= BackLashOffset)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Gets the steps to move.
        /// </summary>
        /// <param name="targetVoltage">The target voltage.</param>
        /// <param name="currentVoltage">The current voltage.</param>
        /// <returns></returns>
        protected override long GetStepsToMove(double targetVoltage, double currentVoltage)
        {
            //Calculate Steps to Move.
            var steps = base.GetStepsToMove(targetVoltage, currentVoltage);

            if (RequiresBackLashOffset(steps))
            {
                var direction = GetMoveDirection(steps);
                // Example: -20000 steps after a forward move with offset 18000 becomes -(20000 +
                // 18000) = -38000.
                steps = (Math.Abs(steps) + BackLashOffset) * direction;
            }

            return steps;
        }

        /// <summary>
        /// Sets the valve position.
        /// </summary>
        /// <param name="position">The position.</param>
        /// <param name="voltage">The voltage Controller.</param>
        private bool SetValvePosition(TwoWayValvePositions position, double voltage)
        {
            // Steps are computed from the rounded reading, while the position check below uses the
            // raw voltage and rounds it itself.
            var v = Math.Round(voltage, 3);

            var targetVoltage = GetTargetVoltage(position);

            if (targetVoltage == null)
            {
                // A position with no target voltage counts as reached, so the caller logs success
                // without moving.
                return true;
            }

            if (GetPosition(voltage) == position)
            {
                return true;
            }

            var steps = GetStepsToMove(targetVoltage.Value, v);

            // Direction is recorded before the move so the next call can detect a reversal for
            // backlash.
            SetLastMoveDirection(steps);
            MoveValveXSteps(steps);

            return false;
        }

        protected override double GetVoltageDifference(double currentVoltage, double targetVoltage)
        {
            // Signed difference: two-way valves move either direction, unlike the base class,
            // which always turns one way round the cap.
            return currentVoltage - targetVoltage;
        }
    }
}
