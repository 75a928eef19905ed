/*
 * Models one channel's sixteen-port rotary valve: it wraps a one-way valve controller built from a
 * serial port and fixed step and voltage parameters, and derives the current position from a
 * voltage sensor's readings. Moves are gated by _CanRotaryValveMove, which follows
 * RotaryValveIsMovingEvent messages from other channels, so the most recent such message from
 * another channel decides whether this valve may move. Setting IsMoving publishes that event
 * tagged with this channel's id, and setting CurrentPosition publishes a position-changed event.
 * Publishing and subscribing are skipped whenever EventAggregator is null.
 */
using Dalvenix.Events;
using Belrador.IMS.Controllers;
using Belrador.IMS.Enums;
using Belrador.IMS.Events;
using Belrador.IMS.RotaryValvePositions;
using Belrador.IMS.RotaryValvePositions.SixteenPort;
using Belrador.IMS.Valves.Base;
using Belrador.IMS.Valves.Interfaces;
using Belrador.IMS.Valves;
using Belrador.IMS.Valves.ValveParametersBase;
using Belrador.MVVM.Models.Base;
using Belrador.SL2.Models.Base;
using Prism.Events;
using Prism.Mvvm;
using System;
using System.ComponentModel;
using System.Linq;
using System.Threading;

namespace Dalvenix.Models
{
    public sealed class Instrument1916 : EventAggregatorBindableBase, IRotaryValveController
    {
        #region Fields

        /// <summary>
        /// Handed with VOLTAGE_CAP to ValveParametersFactory.Create when the controller is built.
        /// </summary>
        private const int STEPS_PER_FULL_ROTATION = 703000;
        private const double VOLTAGE_CAP = 5.0;

        /// <summary>
        /// Gate checked by MoveValveXSteps and SetPosition; it starts false, so a disabled instance
        /// never moves.
        /// </summary>
        private bool _CanRotaryValveMove;
        private byte _ChannelId;
        private IRotaryValvePosition<SixteenPortValvePositions> _CurrentPosition;
        private bool _IsMoving;
        private OneWayValveControllerBase _ValveController;
        private ICalibration<double> _VoltageSensor;

        #endregion Fields

        #region Constructors

        /// <summary>
        /// Disabled instance: positions are set up, but there is no sensor and the gate stays
        /// false, so moves do nothing and Communicate is skipped.
        /// </summary>
        public Instrument1916()
        {
            IsEnabled = false;
            InitializePositions();
            _ValveController = ValveControllerFactory.CreateDisabledOneWayValveController(ValveControllerType.SixteenPort);
        }

        public Instrument1916(IEventAggregator eventAggregator, byte comport, string logDirectory, ICalibration<double> voltageSensor, byte channel) : base(eventAggregator)
        {
            IsEnabled = true;
            _VoltageSensor = voltageSensor;

            // Must be set before InitializeRotaryValveController, which puts it into the IMS
            // controller and the log label.
            _ChannelId = channel;

            InitializePositions();
            InitializeRotaryValveController(comport, logDirectory);

            // Handlers are attached only after the controller and sensor exist, and before
            // subscribing to other channels' moving events.
            _ValveController.PropertyChanged += _ValveController_PropertyChanged;
            _VoltageSensor.PropertyChanged += _VoltageSensor_PropertyChanged;
            EnableRotaryValveMovement();
            SubscribeToIsMoving();
        }
        #endregion Constructors

        #region Properties
        public byte Comport { get => _ValveController.Comport; }

        public IRotaryValvePosition<SixteenPortValvePositions> CurrentPosition
        {
            get => _CurrentPosition;
            private set
            {
                if (SetProperty(ref _CurrentPosition, value))
                {
                    RaisePositionChanged(value);
                }
            }
        }

        /// <summary>
        /// Explicit interface member exposing the typed position through the non-generic interface.
        /// </summary>
        IRotaryValvePosition IRotaryValveController.CurrentPosition => CurrentPosition;

        public bool HasHalfPosition => false;

        public bool IsCommunicating { get => _ValveController.IsCommunicating; }
        public bool IsEnabled { get; private set; }

        public bool IsMoving
        {
            get => _IsMoving; private set
            {
                // The event is published only when the value actually changes.
                if (SetProperty(ref _IsMoving, value))
                {
                    RaiseIsMoving(value);
                }
            }
        }

        public SixteenPortPositionCollection RotaryPositions { get; } = new SixteenPortPositionCollection();

        RotaryValvePositionCollectionBase IRotaryValveController.RotaryPositions => RotaryPositions;

        public string ValveStatusMessage { get => _ValveController.StatusMessage; }

        #endregion Properties

        #region Methods

        public void Communicate()
        {
            if (IsEnabled) _ValveController.Communicate();
        }

        /// <summary>
        /// IsMoving is cleared even when the move was refused; since the value did not change, no
        /// event is published then.
        /// </summary>
        public void MoveValveXSteps(int steps)
        {
            if (_CanRotaryValveMove)
            {
                IsMoving = true;
                _ValveController.MoveValveXSteps(steps);
                // Pauses 25 ms after the step command before IsMoving is cleared.
                Thread.Sleep(25);
            }
            IsMoving = false;
        }

        public void Refresh()
        {
            _ValveController.Refresh();
            // Republishes the position even if it has not changed.
            RaisePositionChanged(CurrentPosition);
        }

        public void Reset()
        {
            _ValveController.Reset();
        }

        /// <summary>
        /// Returns false for a position not in RotaryPositions or while another channel blocks
        /// movement; otherwise returns the controller's move-and-poll result. The finally block
        /// clears IsMoving on every path, including exceptions, so other channels are re-enabled.
        /// </summary>
        public bool SetPosition(IRotaryValvePosition position)
        {
            try
            {
                bool isValidPosition = RotaryPositions.Positions.Contains(position);
                if (_CanRotaryValveMove && isValidPosition)
                {
                    IsMoving = true;
                    // Supplies the sensor's current voltage reading as the starting point.
                    return _ValveController.MoveThenPollForSuccess(position, _VoltageSensor.Value);
                }
                return false;
            }
            catch (Belrador.IMS.Valves.Exceptions.RotaryValveException)
            {
                throw;
            }
            finally
            {
                IsMoving = false;
            }
        }

        /// <summary>
        /// CurrentPosition is not recomputed here; it updates on the next sensor Value change.
        /// </summary>
        public void SetRotaryPositions(System.Collections.Generic.IEnumerable<IRotaryValvePosition> positions)
        {
            RotaryPositions.SetPositions(positions);
        }

        /// <summary>
        /// StatusMessage is renamed to ValveStatusMessage; any other name is forwarded as-is, which
        /// matches Comport and IsCommunicating here.
        /// </summary>
        private void _ValveController_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(ValveControllerBase.StatusMessage))
            {
                RaisePropertyChanged(nameof(ValveStatusMessage));
            }
            else
            {
                RaisePropertyChanged(e.PropertyName);
            }
        }

        /// <summary>
        /// Each new voltage is mapped to a position; the setter publishes only if that position
        /// differs from the current one.
        /// </summary>
        private void _VoltageSensor_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(ICalibration<double>.Value))
            {
                CurrentPosition = RotaryPositions.GetPositionByEncoderVoltage(_VoltageSensor.Value);
            }
        }

        /// <summary>
        /// Comport 0 yields a parameterless IMSController; otherwise the channel id, as a string,
        /// tags the controller.
        /// </summary>
        private IMSController BuildIMSController(byte comport)
        {
            if (comport == 0)
            {
                return new IMSController();
            }
            else
            {
                return new IMSController(EventAggregator, InstrumentType.E1916, comport, _ChannelId.ToString());
            }
        }

        private void DisableRotaryValveMovement()
        {
            _CanRotaryValveMove = false;
        }

        private void EnableRotaryValveMovement()
        {
            _CanRotaryValveMove = true;
        }

        private void InitializePositions()
        {
            RotaryPositions.SetPositions(DefaultSixteenPortPositions.Positions);
            RotaryPositions.SetUnknownPosition(DefaultSixteenPortPositions.UnknownPosition);
            // Starting position before any sensor reading arrives.
            CurrentPosition = RotaryPositions.GetPosition(SixteenPortValvePositions.Eleven);
        }

        private void InitializeRotaryValveController(byte comport, string logDirectory)
        {
            // The label reads, for channel 2, "CH2 16 Port".
            ValveParametersModelBase valveParameters = ValveParametersFactory.Create(ValveControllerType.SixteenPort, BuildIMSController(comport), 4, 3, STEPS_PER_FULL_ROTATION, VOLTAGE_CAP, $"CH{ _ChannelId} 16 Port", logDirectory);
            _ValveController = ValveControllerFactory.CreateOneWayValveController(valveParameters);
        }

        /// <summary>
        /// Messages carrying this channel's own id are ignored. On channel 1, (true, 2) disables
        /// movement and a later (false, 2) enables it again.
        /// </summary>
        private void IsMovingCallBack(RotaryValveIsMovingEventArgs e)
        {
            if (e.Filter == _ChannelId) { return; }
            if (e.Value)
            {
                DisableRotaryValveMovement();
            }
            else
            {
                EnableRotaryValveMovement();
            }
        }

        private void RaiseIsMoving(bool value)
        {
            if (EventAggregator != null)
            {
                // The channel id is the filter, so this instance's own callback skips the message.
                EventAggregator.GetEvent<RotaryValveIsMovingEvent>().Publish(new RotaryValveIsMovingEventArgs(value, _ChannelId));
            }
        }

        private void RaisePositionChanged(IRotaryValvePosition value)
        {
            if (EventAggregator != null)
            {
                EventAggregator.GetEvent<RotaryValvePositionChangedEvent>().Publish(new RotaryValvePositionChangedEventArgs(value, _ChannelId.ToString()));
            }
        }

        private void SubscribeToIsMoving()
        {
            if (EventAggregator != null)
            {
                EventAggregator.GetEvent<RotaryValveIsMovingEvent>().Subscribe(IsMovingCallBack);
            }
        }

        #endregion Methods
    }
}
