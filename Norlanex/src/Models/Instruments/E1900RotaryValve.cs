/*
 * Drives one channel's eight-port rotary valve through a one-way valve controller, and tracks its
 * current port from an encoder voltage sensor. Moves are allowed only while _CanRotaryValveMove is
 * set. That flag is cleared and restored by RotaryValveIsMovingEvent messages published for other
 * channels, so a moving valve on one channel blocks moves here. Changes to IsMoving and to the
 * position are published through the event aggregator, tagged with this valve's channel. The
 * parameterless constructor builds a disabled valve with default positions and no event
 * aggregator.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Belrador.IMS.Controllers;
using Belrador.IMS.Enums;
using Belrador.IMS.RotaryValvePositions;
using Belrador.IMS.RotaryValvePositions.EightPort;
using Belrador.IMS.Valves;
using Belrador.IMS.Valves.Base;
using Belrador.IMS.Valves.Exceptions;
using Belrador.IMS.Valves.Interfaces;
using Belrador.MVVM.Models.Base;
using Belrador.SL2.Models.Base;
using Norlanex.Infrastructure.Directories;
using Norlanex.Infrastructure.Extensions;
using Norlanex.Infrastructure.Models;
using Dalvenix.Events;
using Prism.Mvvm;
using Belrador.IMS.Events;
using Prism.Events;

namespace Norlanex.Models.Instruments
{
	public class E1900RotaryValve : EventAggregatorBindableBase, IRotaryValveController
	{
		private const int STEPS_PER_FULL_ROTATION = 703000;
		private const double VOLTAGE_CAP = 5.0;
		private readonly byte _ChannelId;
		private readonly ICalibration<double> _VoltageSensor;
		private bool _CanRotaryValveMove;
		private bool _IsMoving;
		private IRotaryValvePosition<EightPortValvePositions> _CurrentPosition;
		private OneWayValveControllerBase _ValveController;

		public EightPortPositionCollection RotaryPositions { get; } = new EightPortPositionCollection();

		/// <summary>
		/// CurrentPosition starts at port One and a disabled controller is used.
		/// _CanRotaryValveMove stays false, so move requests do not reach the controller.
		/// </summary>
		public E1900RotaryValve()
		{
			IsEnabled = false;
			InitializePositions();
			_ValveController = ValveControllerFactory.CreateDisabledOneWayValveController(ValveControllerType.EightPort);
		}

		public void SetRotaryPositions(IEnumerable<IRotaryValvePosition> positions) => RotaryPositions.SetPositions(positions);

		private void InitializePositions()
		{
			RotaryPositions.SetPositions(DefaultEightPortPositions.Positions);
			RotaryPositions.SetUnknownPosition(DefaultEightPortPositions.UnknownPosition);
			CurrentPosition = RotaryPositions.GetPosition(EightPortValvePositions.One);
		}

		/// <summary>
		/// Order matters here. Positions are set before the controller is built, and handlers are
		/// attached only once _ValveController and _VoltageSensor exist. Movement is enabled before
		/// the IsMoving subscription starts receiving other channels' events.
		/// </summary>
		public E1900RotaryValve(IEventAggregator eventAggregator, byte comport, string logDirectory, ICalibration<double> voltageSensor, byte channel) : base(eventAggregator)
		{
			IsEnabled = true;
			_VoltageSensor = voltageSensor;
			_ChannelId = channel;
			InitializePositions();
			InitializeRotaryValveController(comport, logDirectory);
			_ValveController.PropertyChanged += _ValveController_PropertyChanged;			
			_VoltageSensor.PropertyChanged += _VoltageSensor_PropertyChanged;
			EnableRotaryValveMovement();
			SubscribeToIsMoving();
		}

		public byte Comport => _ValveController.Comport;

		public bool HasHalfPosition => true;

		public bool IsCommunicating => _ValveController.IsCommunicating;

		public bool IsEnabled { get; private set; }

		/// <summary>
		/// RaiseIsMoving runs only when SetProperty reports a real change, so assigning false again
		/// publishes nothing.
		/// </summary>
		public bool IsMoving
		{
			get => _IsMoving;
			private set
			{
				if (SetProperty(ref _IsMoving, value))
				{
					RaiseIsMoving(value);
				}
			}
		}

		public IRotaryValvePosition<EightPortValvePositions> CurrentPosition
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

		IRotaryValvePosition IRotaryValveController.CurrentPosition => CurrentPosition;

		public string ValveStatusMessage => _ValveController.StatusMessage;

		RotaryValvePositionCollectionBase IRotaryValveController.RotaryPositions => RotaryPositions;

		public void Communicate()
		{
			if (!IsEnabled) return;
			_ValveController.Communicate();
		}

		/// <summary>
		/// Sets IsMoving around the move and waits 25 ms after issuing it. When movement is
		/// blocked, the method only leaves IsMoving false.
		/// </summary>
		public void MoveValveXSteps(int steps)
		{
			if (_CanRotaryValveMove)
			{
				IsMoving = true;
				_ValveController.MoveValveXSteps(steps);
				Thread.Sleep(25);
			}

			IsMoving = false;
		}

		/// <summary>
		/// Publishes the current position again even when it has not changed, so subscribers can
		/// resynchronise.
		/// </summary>
		public void Refresh()
		{
			_ValveController.Refresh();
			RaisePositionChanged(CurrentPosition);
		}

		public void Reset() => _ValveController.Reset();

		/// <summary>
		/// Returns false without moving when movement is blocked or the position is not in
		/// RotaryPositions. Otherwise it returns the controller's result for moving and polling,
		/// given the current encoder voltage. The finally block clears IsMoving on every path,
		/// including a thrown RotaryValveException.
		/// </summary>
		public bool SetPosition(IRotaryValvePosition position)
		{
			try
			{
				var positionExists = RotaryPositions.Positions.Contains(position);

				if (_CanRotaryValveMove && positionExists)
				{
					IsMoving = true;
					return _ValveController.MoveThenPollForSuccess(position, _VoltageSensor.Value);
				}

				return false;
			}
			catch (RotaryValveException)
			{
				throw;
			}
			finally
			{
				IsMoving = false;
			}
		}

		/// <summary>
		/// The controller's StatusMessage is re-raised under this class's ValveStatusMessage name,
		/// and other property names pass through unchanged.
		/// </summary>
		private void _ValveController_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			if (e.PropertyName == "StatusMessage")
			{
				RaisePropertyChanged(nameof(ValveStatusMessage));
			}
			else
			{
				RaisePropertyChanged(e.PropertyName);
			}
		}

		/// <summary>
		/// CurrentPosition follows the encoder voltage. Position changes are therefore published
		/// when the sensor value changes, not when a move command returns.
		/// </summary>
		private void _VoltageSensor_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			if (e.PropertyName == nameof(_VoltageSensor.Value))
			{
				CurrentPosition = RotaryPositions.GetPositionByEncoderVoltage(_VoltageSensor.Value);
			}
		}

		/// <summary>
		/// A comport of 0 gives an IMSController built without a port, event aggregator or channel.
		/// </summary>
		private IMSController BuildIMSController(byte comport)
		{
			if (comport == 0)
			{
				return new IMSController();
			}

			return new IMSController(EventAggregator, Belrador.IMS.Enums.InstrumentType.E1900, comport, _ChannelId.ToString());
		}

		private void DisableRotaryValveMovement() => _CanRotaryValveMove = false;

		private void EnableRotaryValveMovement() => _CanRotaryValveMove = true;

		private void InitializeRotaryValveController(byte comport, string logDirectory)
		{
			var valveParameters = ValveParametersFactory.Create(
				ValveControllerType.EightPort,
				BuildIMSController(comport),
				4,
				3.0,
				STEPS_PER_FULL_ROTATION,
				VOLTAGE_CAP,
				$"CH{_ChannelId} 8 Port",
				logDirectory);

			_ValveController = ValveControllerFactory.CreateOneWayValveController(valveParameters);
		}

		private void RaiseIsMoving(bool value)
		{
			if (EventAggregator != null)
			{
				EventAggregator
						.GetEvent<RotaryValveIsMovingEvent>()
						.Publish(new RotaryValveIsMovingEventArgs(value, _ChannelId));
			}
		}

		private void RaisePositionChanged(IRotaryValvePosition value)
		{
			if (EventAggregator != null)
			{
				EventAggregator
					.GetEvent<RotaryValvePositionChangedEvent>()
					.Publish(new RotaryValvePositionChangedEventArgs(value, _ChannelId.ToString()));
			}
		}

		/// <summary>
		/// Events carrying this valve's own channel are ignored, so its own moves never block it.
		/// Another channel starting to move disables movement here, and its stop re-enables it.
		/// </summary>
		private void RotaryValveIsMovingCallBack(RotaryValveIsMovingEventArgs e)
		{
			if (e.Filter == _ChannelId)
			{
				return;
			}

			if (e.Value)
			{
				DisableRotaryValveMovement();
			}
			else
			{
				EnableRotaryValveMovement();
			}
		}

		private void SubscribeToIsMoving()
		{
			if (EventAggregator != null)
			{
				EventAggregator
					.GetEvent<RotaryValveIsMovingEvent>()
					.Subscribe(RotaryValveIsMovingCallBack);
			}
		}
	}
}
