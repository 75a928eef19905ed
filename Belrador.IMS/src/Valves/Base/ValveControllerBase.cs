using System;
using System.ComponentModel;
using System.Threading;

using Belrador.Common.Utils;
using Belrador.IMS.Controllers;
using Belrador.IMS.Enums;
using Belrador.IMS.Valves.ValveParametersBase;
using Belrador.Logging;

using Prism.Mvvm;

namespace Belrador.IMS.Valves.Base
{
    /// <summary>
    /// Base class for all Valve Controllers.
    /// Has properties and functions common to all instances of Valves.
    /// </summary>
    /// <typeparam name="T">The type of the valve parameters for the valve.</typeparam>
    public abstract class ValveControllerBase<T> : ValveControllerBase
        where T : ValveParametersModelBase
    {

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="ValveControllerBase{T}"/> class.
        /// </summary>
        /// <param name="valveParameters">The valve parameters.</param>
        public ValveControllerBase(T valveParameters)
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
        protected T ValveParameters => (T)base.ValveParameters;

        #endregion
    }

    /// <summary>
    /// Base class for all Valve Controllers.
    /// Has properties and functions common to all instances of Valves.
    /// </summary>
    public abstract class ValveControllerBase : BindableBase, IValveController
    {

        #region Fields

        protected const string NOT_COMMUNICATING_ERROR_MESSAGE = "Error - Not Communicating";
        private string _StatusMessage;

        private readonly string _LogDirectory;
        private readonly string _LogFileName;

        private readonly BelradorStopwatch _CycleTimer = new BelradorStopwatch();

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="ValveControllerBase" /> class.
        /// </summary>
        /// <param name="valveParameters">The valve parameters.</param>
        public ValveControllerBase(ValveParametersModelBase valveParameters)
        {
            // Validation fills in defaults before any value below is read; a null parameter skips
            // it and then fails at the StepsPerFullRotation read.
            ValidateValveParameters(valveParameters);

            _LogDirectory = valveParameters?.LogDirectory;
            // The log file name is the valve name with "RotaryValve" appended.
            _LogFileName = (valveParameters?.Name ?? "No") + "RotaryValve";
            ValveParameters = valveParameters;
            SetStepsPerFullRevolution(valveParameters.StepsPerFullRotation);

            if (_IMSController != null)
            {
                SetMessageIfNotCommunicating();

                // Subscribed so the status message follows communication loss and recovery.
                _IMSController.PropertyChanged += IMSController_PropertyChanged;
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Sets the steps per full revolution.
        /// </summary>
        /// <param name="steps">The steps.</param>
        public void SetStepsPerFullRevolution(int steps)
        {
            StepsPerFullRotation = steps;
            // Steps per volt comes from one full turn spanning VoltageCap volts; with the defaults
            // 1375000 / 4.97 rounds to 276660.
            StepsPerVolt = Convert.ToInt32(steps / ValveParameters.VoltageCap);
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets the communication port number.
        /// </summary>
        /// <value>
        /// The comport.
        /// </value>
        public byte Comport => _IMSController.Comport;

        /// <summary>
        /// Writes to log.
        /// </summary>
        /// <param name="message">The message.</param>
        protected void WriteToLog(string message)
        {
            DebugLog.WriteToLog(_LogDirectory, message, _LogFileName, false);
        }

        protected void WriteToLog(Exception ex)
        {
            DebugLog.WriteToLog(_LogDirectory, ex, _LogFileName);
        }

        /// <summary>
        /// Gets the cycling message.
        /// </summary>
        /// <value>
        /// The cycling message.
        /// </value>
        public string CyclingMessage => $"Waiting on {Name} Valve. Elapsed: {_CycleTimer.Elapsed.TotalSeconds:N0} sec Attempt: {AttemptCount}";

        /// <summary>
        /// Resets this instance.
        /// </summary>
        public void Reset()
        {
            AttemptCount = 0;
            StopCycleTimer();
            StatusMessage = string.Empty;
        }

        /// <summary>
        /// Gets the name.
        /// </summary>
        /// <value>
        /// The name.
        /// </value>
        public string Name => ValveParameters.Name;

        /// <summary>
        /// Gets a value indicating whether this instance is fully operational.
        /// </summary>
        public virtual bool IsCommunicating => _IMSController.IsCommunicating;

        /// <summary>
        /// Gets the voltage window.
        /// 
        /// This modeled to be +/- this value at any position.
        /// </summary>
        /// <value>
        /// The valve voltage window.
        /// </value>
        public double VoltageWindow => ValveParameters.VoltageWindow;

        /// <summary>
        /// Gets the steps to move.
        /// </summary>
        /// <param name="targetVoltage">The target voltage.</param>
        /// <param name="currentVoltage">The current voltage.</param>
        /// <returns></returns>
        protected virtual long GetStepsToMove(double targetVoltage, double currentVoltage)
        {
            var voltageDifference = GetVoltageDifference(currentVoltage, targetVoltage);
            // Convert.ToInt64 rounds to nearest with ties to even, so tiny differences can give
            // zero steps.
            var steps = Convert.ToInt64(StepsPerVolt * voltageDifference);

            return steps;
        }

        /// <summary>
        /// Starts the cycle timer.
        /// </summary>
        protected void StartCycleTimer()
        {
            _CycleTimer.Restart();
        }

        /// <summary>
        /// Stops the cycle timer and resets the value.
        /// </summary>
        protected void StopCycleTimer()
        {
            _CycleTimer.Reset();
        }

        /// <summary>
        /// Gets the attempt delay.
        /// </summary>
        /// <value>
        /// The attempt delay.
        /// </value>
        public TimeSpan AttemptDelay => ValveParameters.AttemptDelay;

        /// <summary>
        /// Gets a value indicating whether the valve is cycling.
        /// </summary>
        public bool IsCycling => _CycleTimer.IsRunning && _CycleTimer.Elapsed < AttemptDelay;
        #endregion

        #region Private Methods

        /// <summary>
        /// Gets the i MS controller.
        /// </summary>
        /// <value>
        /// The i MS controller.
        /// </value>
        private IMSController _IMSController => ValveParameters.IMSController;

        #endregion

        #region Properties

        /// <summary>
        /// Gets the steps per full revolution.
        /// </summary>
        /// <value>
        /// Must be a positive value.
        /// </value>
        public int StepsPerFullRotation { get; private set; }

        /// <summary>
        /// Gets the status message.
        /// </summary>
        /// <value>
        /// The status message.
        /// </value>
        public string StatusMessage
        {
            get => _StatusMessage;
            protected set => SetProperty(ref _StatusMessage, value);
        }

        /// <summary>
        /// Gets the voltage cap.
        /// </summary>
        /// <value>
        /// The voltage cap default is 4.97 Volts.
        /// </value>
        public double VoltageCap => ValveParameters.VoltageCap;

        /// <summary>
        /// Gets the attempt count.
        /// </summary>
        /// <value>
        /// The attempt count.
        /// </value>
        protected byte AttemptCount { get; private set; }

        /// <summary>
        /// Increments the failed attempt count.
        /// </summary>
        protected void IncrementAttempt()
        {
            // AttemptCount is a byte and wraps to 0 after 255.
            AttemptCount++;
        }

        /// <summary>
        /// Gets the last move direction.
        /// </summary>
        /// <value>
        /// The last move direction.
        /// </value>
        protected int LastMoveDirection { get; private set; }

        /// <summary>
        /// Gets the steps per volt.
        /// </summary>
        /// <value>
        /// The steps per volt.
        /// </value>
        protected double StepsPerVolt { get; private set; }

        /// <summary>
        /// Gets the valve parameters.
        /// </summary>
        /// <value>
        /// The valve parameters.
        /// </value>
        protected ValveParametersModelBase ValveParameters { get; }

        #endregion

        #region Public Methods

        /// <summary>
        /// Communicates this instance.
        /// </summary>
        public void Communicate()
        {
            _IMSController?.Communicate();
        }

        /// <summary>
        /// Moves the valve x steps.
        /// </summary>
        /// <param name="steps">The steps.</param>
        public void MoveValveXSteps(long steps)
        {
            WriteCommand(IMSCommands.MR, steps.ToString());
        }

        /// <summary>
        /// Prints all parameters of the controller.
        /// </summary>
        public void PrintAllParameters()
        {
            WriteCommand(IMSCommands.PR, "AL");
        }

        /// <summary>
        /// Refreshes this instance.
        /// </summary>
        public void Refresh()
        {
            _IMSController?.Refresh();
        }

        protected virtual double GetVoltageDifference(double currentVoltage, double targetVoltage)
        {
            //This will cause the downward turn if targeting lower
            if (targetVoltage > currentVoltage)
            {
                // Targets above the reading are reached by turning the long way down past the cap,
                // so the motor always turns the same way. Example: cap 4.97, current 1.0, target
                // 2.0 gives 3.97 V of travel.
                return VoltageCap - targetVoltage + currentVoltage;
            }

            return currentVoltage - targetVoltage;
        }

        /// <summary>
        /// Sets the last move direction only considers 0 or greater than or less the zero.
        /// is the absolute direction, useful for back lashing.
        /// </summary>
        /// <param name="steps">The steps.</param>
        protected void SetLastMoveDirection(long steps)
        {
            LastMoveDirection = GetMoveDirection(steps);
        }

        /// <summary>
        /// Gets the direction.
        /// </summary>
        /// <param name="steps">The steps.</param>
        /// <returns></returns>
        protected int GetMoveDirection(long steps)
        {
            if (steps < 0)
            {
                return -1;
            }

            if (steps > 0)
            {
                return 1;
            }

            return 0;
        }

        /// <summary>
        /// Writes the command.
        /// </summary>
        /// <param name="command">The command.</param>
        /// <param name="value">The value.</param>
        protected void WriteCommand(IMSCommands command, string value)
        {
            _IMSController?.WriteCommand(command, value);
            // Each command is followed by a 50 ms pause, blocking the calling thread, so commands
            // to the controller are spaced out.
            System.Threading.Thread.Sleep(50);
        }
        
        /// <summary>
        /// Event Handler for IMS Controller Property Changed.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void IMSController_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            //Test for listening members.
            if (e.PropertyName == nameof(IMSController.IsCommunicating))
            {
                SetMessageIfNotCommunicating();
                
                RaisePropertyChanged(e.PropertyName);
            }
        }

        private void SetMessageIfNotCommunicating()
        {
            if (!IsCommunicating)
            {
                StatusMessage = NOT_COMMUNICATING_ERROR_MESSAGE;
            }
            else
            {
                // Only the not-communicating message is cleared on recovery, so other status text
                // stays.
                if (!string.IsNullOrEmpty(StatusMessage) && StatusMessage.Equals(NOT_COMMUNICATING_ERROR_MESSAGE))
                {
                    StatusMessage = string.Empty;
                }
            }
        }

        private void ValidateValveParameters(ValveParametersModelBase valveParameters)
        {
            if (valveParameters == null)
            {
                return;
            }

            //Voltage Window is in volts so .07 is reasonable
            if (valveParameters.VoltageWindow <= 0)
            {
                // Defaults replace only non-positive values, and they are written back into the
                // shared parameters object.
                valveParameters.VoltageWindow = 0.070;
            }

            //default should be 4 attempts.
            if (valveParameters.MaxAttemptsCount <= 0)
            {
                valveParameters.MaxAttemptsCount = 4;
            }

            //Attempt delay of 5 seconds.
            if (valveParameters.AttemptDelay.TotalSeconds <= 0)
            {
                valveParameters.AttemptDelay = TimeSpan.FromSeconds(5);
            }

            //These are both valve specific.
            //and are set in the setting before being passed.
            if (valveParameters.StepsPerFullRotation <= 0)
            {
                valveParameters.StepsPerFullRotation = 1375000;
            }

            if (valveParameters.VoltageCap <= 0)
            {
                valveParameters.VoltageCap = 4.97;
            }
        }

        /// <summary>
        /// Sets the current for the valve.
        /// </summary>
        /// <param name="value">The value.</param>
        public void SetRunCurrent(byte value)
        {
            _IMSController.WriteCommand(IMSCommands.RC, value.ToString());
        }

        #endregion
    }
}
