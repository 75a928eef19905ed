/*
 * Estimates gas flow into a canister from successive reservoir pressure readings and computes a
 * proportional-valve DAC that steers the measured flow toward a setpoint. A run begins with
 * StartFlowing, or StartFlowingStaticDAC for a fixed DAC. Pressures then arrive through
 * TakeReservoirPressureSamples, and each GetProportionalValveDAC call performs one valve
 * adjustment. StopFlowing folds the run's volume into ExtendedVolume. Three five-slot
 * FixedConcurrentQueues hold recent pressures, flow rates and DAC values that are averaged.
 * Changes are published as FlowEvent snapshots, and Clear and ResetFlow also publish
 * ClearFlowRateDisplayEvent.
 */
using Belrador.Common.Collections;
using Belrador.Common.Modules.FlowControl.Events;
using Prism.Events;
using Prism.Mvvm;
using System;
using System.Linq;

namespace Belrador.Common.Modules.FlowControl
{
	public sealed class FlowController : BindableBase
	{
		#region Constructor

		public FlowController(IEventAggregator eventAggregator, double canisterVolume)
		{
			_EventAggregator = eventAggregator;
			_CanisterVolume = canisterVolume;
		}

		#endregion Constructor

		#region Public Properties

		public string DACStatus
		{
			get
			{
				double voltage = 0;

				// Scales against 255; for example a DAC of 128 gives 50.2, shown as "128 50 DAC".
				if (_CalculatedProportionalValveDAC != 0)
				{
					voltage = Convert.ToDouble(_CalculatedProportionalValveDAC) / Convert.ToDouble(255) * 100.0;
				}

				return $"{_CalculatedProportionalValveDAC:N0} {voltage:N0} DAC";
			}
		}

		public double ExtendedVolume
		{
			get { return _ExtendedVolume; }

			private set { SetProperty(ref _ExtendedVolume, value); }
		}

		public double FinalReservoirPressure
		{
			get;
			private set;
		}

		public double FinalSystemPressure
		{
			get;
			private set;
		}

		public double FlowRate
		{
			get { return _FlowRate; }

			private set { SetProperty(ref _FlowRate, value); }
		}

		public double FlowRateSetpoint
		{
			get { return _FlowRateSetpoint; }

			private set { SetProperty(ref _FlowRateSetpoint, value); }
		}

		public string FlowRateStatus
		{
			get { return $"{FlowRate:N1} ({FlowRateSetpoint:N1}) cc/m"; }
		}

		public double InitialReservoirPressure
		{
			get;
			private set;
		}

		public double InitialSystemPressure
		{
			get;
			private set;
		}

		public bool IsFlowing
		{
			get { return _IsFlowing; }
			private set
			{
				if (SetProperty(ref _IsFlowing, value))
				{
					RaiseEventAggregator();
				}
			}
		}

		public byte FinalDAC
		{
			get;
			private set;
		}

		public byte StartingDAC
		{
			get;
			private set;
		}

		public double TotalVolume
		{
			get { return Volume + ExtendedVolume; }
		}

		public double TotalVolumeOffset
		{
			get { return _TotalVolumeOffset; }
			private set { SetProperty(ref _TotalVolumeOffset, value); }
		}

		public double Volume
		{
			get { return _Volume; }
			private set
			{
				if (SetProperty(ref _Volume, value))
				{
					RaisePropertyChanged(nameof(TotalVolume));
				}
			}
		}

		public double VolumeSetpoint
		{
			get { return _VolumeSetpoint; }
			private set { SetProperty(ref _VolumeSetpoint, value); }
		}

		public string VolumeStatus
		{
			get { return $"{TotalVolume:N0} ({VolumeSetpoint:N0}) cc"; }
		}

		/// <summary>
		/// Nothing is computed until the pressure queue is full, so the first four readings of a
		/// run only fill the queue.
		/// </summary>
		public void CalculateFlowRateAndVolume(double reservoirPressure)
		{
			//Enqueue these pressures so we can calculate flow
			_ReservoirPressureReadingsOver2Seconds.Enqueue(reservoirPressure);

			//When we have a full queue, calculate flow
			if (_ReservoirPressureReadingsOver2Seconds.IsFull)
			{
				//Figure out how much the pressure actually changed over the last 2 seconds
				double last = Math.Round(_ReservoirPressureReadingsOver2Seconds.Last() - _ReservoirPressureReadingsOver2Seconds.First(), 3);

				//Make it positive
				double flow = Math.Abs(Math.Round(last, 3));

				//Convert to volume using ideal gas law
				double rate = (flow / 14.7) * _CanisterVolume * _FlowRateTimeIntergalInSeconds;

				//Enqueue these readings so we can average them
				_FlowRateReadingsOver2Seconds.Enqueue(rate);

				// FlowRate is the average of the rate values currently in the queue, not the
				// latest one.
				FlowRate = Math.Round(_FlowRateReadingsOver2Seconds.Average(), 2);

				// Unlike the rate, this keeps the sign of the change from
				// InitialReservoirPressure, then adds TotalVolumeOffset.
				Volume = ((_ReservoirPressureReadingsOver2Seconds.Last() - InitialReservoirPressure) / 14.7) * _CanisterVolume + TotalVolumeOffset;
			}
		}

		public void ClearFlowRateReadings()
		{
			_FlowRateReadingsOver2Seconds.Clear();
		}

		public void ClearReservoirPressureSamples()
		{
			_ReservoirPressureReadingsOver2Seconds.Clear();
		}

		/// <summary>
		/// In static mode this returns StartingDAC with no adjustment; otherwise each call applies
		/// one adjustment step, so the call frequency sets how fast the valve moves.
		/// </summary>
		public byte GetProportionalValveDAC()
		{
			if (_IsStaticDAC)
			{
				return StartingDAC;
			}

			AdjustmentFlowRate();

			return _CalculatedProportionalValveDAC;
		}

		public void SetFinalSystemPressure(double value)
		{
			FinalSystemPressure = value;

			//Although we really do want the final reservoir pressure, I want to be consistent with how system pressure
			//is displayed in the UI and otherwise looks to the operator.  This means you have to close out a canister
			//before calibrating the mass flow or changing the system pressure.
		}

		/// <summary>
		/// flowRateSetpoint is not applied here; StartFlowing sets FlowRateSetpoint after calling
		/// this.
		/// </summary>
		public void SetData(double flowRateSetpoint, double volumeSetpoint, byte startingDAC, double totalVolumeOffset, double reservoirPressure, double systemPressure)
		{
			VolumeSetpoint = volumeSetpoint;
			StartingDAC = startingDAC;

			InitialReservoirPressure = reservoirPressure;
			FinalReservoirPressure = reservoirPressure;

			InitialSystemPressure = systemPressure;
			FinalSystemPressure = systemPressure;

			// Negative offsets are divided by 3 and then floored at -5: -9 becomes -3, -30 becomes
			// -10 and then -5, while positive offsets pass through unchanged.
			if (totalVolumeOffset < 0)
			{
				totalVolumeOffset /= 3.0;
			}

			if (totalVolumeOffset < -5)
			{
				// Writes the field directly, so no property change is raised for
				// TotalVolumeOffset.
				_TotalVolumeOffset = -5;
			}
			else
			{
				_TotalVolumeOffset = totalVolumeOffset;
			}
		}

		public void StartFlowing(double flowRateSetpoint, double volumeSetpoint, byte startingDAC, double totalVolumeOffset, double reservoirPressure, double systemPressure, double minflowrate = 10)
		{
			SetData(flowRateSetpoint, volumeSetpoint, startingDAC, totalVolumeOffset, reservoirPressure, systemPressure);

			//Manage Flow Rate Setpoint
			//Max is 250
			if (flowRateSetpoint >= 250)
			{
				FlowRateSetpoint = 250;
			}
			//Min is based on FlowRegulatorType
			else if (flowRateSetpoint <= minflowrate)
			{
				FlowRateSetpoint = minflowrate;
			}
			//Otherwise use whatever the user has set
			else
			{
				FlowRateSetpoint = flowRateSetpoint;
			}

			// Enqueues StartingDAC _DAC.Size times to prime the DAC average before the first
			// adjustment.
			for (int i = 0; i < _DAC.Size; i++)
			{
				_DAC.Enqueue(StartingDAC);
			}

			// Clears old pressures so the first rate of this run uses only readings taken after
			// the start.
			_ReservoirPressureReadingsOver2Seconds.Clear();

			// Set last; the setter publishes a FlowEvent only when the value actually changes.
			IsFlowing = true;
		}

		public void StartFlowingStaticDAC(byte startingDAC, double reservoirPressure)
		{
			// Stops any previous run first, so its volume moves into ExtendedVolume.
			StopFlowing();

			StartingDAC = startingDAC;
			InitialReservoirPressure = reservoirPressure;

			// Only Clear resets this flag; StartFlowing and StopFlowing leave it as it is.
			_IsStaticDAC = true;

			IsFlowing = true;
		}

		public void StopFlowing()
		{
			IsFlowing = false;
			// Moving Volume into ExtendedVolume keeps TotalVolume the same across a stop, and
			// repeated runs accumulate.
			ExtendedVolume += Volume;
			Volume = 0;

			//but saving the value for informational purposes is nice (LMAN-5595)
			FinalDAC = _CalculatedProportionalValveDAC;
			// FinalDAC keeps the last computed value before it is zeroed.
			_CalculatedProportionalValveDAC = 0;

			// The queue is empty if no sample arrived during the run, and FinalReservoirPressure
			// then keeps its previous value.
			if (_ReservoirPressureReadingsOver2Seconds.Any())
			{
				FinalReservoirPressure = _ReservoirPressureReadingsOver2Seconds.Last();
			}
		}

		#endregion Public Properties

		#region Public Methods

		/// <summary>
		/// Returns the controller to an idle, non-static state and tells subscribers through both
		/// events.
		/// </summary>
		public void Clear()
		{
			_CalculatedProportionalValveDAC = 0;
			FinalDAC = 0;
			FlowRate = 0;
			FlowRateSetpoint = 0;
			ExtendedVolume = 0;
			Volume = 0;
			VolumeSetpoint = 0;
			_IsStaticDAC = false;

			ClearReservoirPressureSamples();
			ClearFlowRateReadings();
			_DAC.Clear();

			RaiseEventAggregator();

			RaiseClearFlowRateDisplay();
		}

		/// <summary>
		/// Multiplier for both the rate and volume calculations; it is set in the constructor and
		/// is publicly writable.
		/// </summary>
		public double _CanisterVolume;

		public void ResetFlow(double pvDac = 60) //test value between 0-255
		{
			// Refills the DAC history with pvDac, but the valve output stays 0 until the next
			// GetProportionalValveDAC call; IsFlowing, Volume and the pressure history are left
			// alone.
			_CalculatedProportionalValveDAC = 0;
			FlowRate = 0;
			_DAC.Clear();

			for (int i = 0; i < _DAC.Size; i++)
			{
				_DAC.Enqueue(pvDac);
			}

			ClearFlowRateReadings();

			RaiseEventAggregator();

			RaiseClearFlowRateDisplay();
		}

		public void TakeReservoirPressureSamples(double reservoirPressure)
		{
			try
			{
				// Readings that arrive while not flowing are dropped.
				if (IsFlowing)
				{
					CalculateFlowRateAndVolume(reservoirPressure);

					RaiseEventAggregator();
				}
			}
			catch (Exception)
			{
			}
		}

		#endregion Public Methods

		#region Private methods

		//This is hardcoded to 30
		private const byte _FlowRateTimeIntergalInSeconds = 30;

		/// <summary>
		/// Last adjusted valve value, 0 to 255; StopFlowing, Clear and ResetFlow reset it to 0.
		/// </summary>
		private byte _CalculatedProportionalValveDAC;

		//Used for reserve rate and volume calculations
		private double _ExtendedVolume;
		private double _FlowRate;
		private double _FlowRateSetpoint;

		//Variables
		private bool _IsFlowing;

		private bool _IsStaticDAC;
		private double _TotalVolumeOffset;
		private double _Volume;
		private double _VolumeSetpoint;

		/// <summary>
		/// One control step. It compares FlowRate with FlowRateSetpoint as a percentage offset and
		/// steps the averaged DAC up or down by an amount chosen from that offset. It enqueues the
		/// result and stores the new average, clamped and truncated to a byte. Example: setpoint
		/// 100 and flow 85 give ratio 0.85, a 15% offset, and flow too low, so dac becomes
		/// averagedDAC + 1.
		/// </summary>
		private void AdjustmentFlowRate()
		{
			if (IsFlowing)
			{
				//Default DAC to initial setting
				double dac = 0;
				double averagedDAC = _DAC.Average();

				//DAC - First calculate ratio
				double ratio = FlowRate / FlowRateSetpoint;

				bool isFlowTooHigh = FlowRate > FlowRateSetpoint;

				//Calculate %
				var percentOffsetFromSetPoint = Math.Abs(100 - (ratio * 100));

				//Set DAC based on ratio and number of readings we had for average..
				if (FlowRateSetpoint < 20)
				{
					//Decrease dac
					if (isFlowTooHigh)
					{
						if (percentOffsetFromSetPoint < 5)
						{
							dac = averagedDAC;
						}
						else if (percentOffsetFromSetPoint < 10)
						{
							dac = averagedDAC;
						}
						else if (percentOffsetFromSetPoint < 20)
						{
							dac = averagedDAC - 0.2;
						}
						else if (percentOffsetFromSetPoint < 30)
						{
							dac = averagedDAC - 0.4;
						}
						else if (percentOffsetFromSetPoint < 40)
						{
							dac = averagedDAC - 0.4;
						}
						else if (percentOffsetFromSetPoint < 50)
						{
							dac = averagedDAC - 0.5;
						}
						else
						{
							dac = averagedDAC - 1;
						}
					}
					//Increase dac
					else
					{
						if (percentOffsetFromSetPoint < 5)
						{
							dac = averagedDAC;
						}
						else if (percentOffsetFromSetPoint < 10)
						{
							dac = averagedDAC;
						}
						else if (percentOffsetFromSetPoint < 20)
						{
							dac = averagedDAC + .25;
						}
						else if (percentOffsetFromSetPoint < 30)
						{
							dac = averagedDAC + .3;
						}
						else if (percentOffsetFromSetPoint < 40)
						{
							dac = averagedDAC + .4;
						}
						else if (percentOffsetFromSetPoint < 50)
						{
							dac = averagedDAC + .5;
						}
						else
						{
							dac = averagedDAC + 1;
						}
					}
				}
				else
				{
					//Decrease dac
					if (isFlowTooHigh)
					{
						if (percentOffsetFromSetPoint < 5)
						{
							dac = averagedDAC;
						}
						else if (percentOffsetFromSetPoint < 10)
						{
							dac = averagedDAC - .5;
						}
						else if (percentOffsetFromSetPoint < 20)
						{
							dac = averagedDAC - 1;
						}
						else
						{
							dac = averagedDAC - 1;
						}
					}
					//Increase dac
					else
					{
						if (percentOffsetFromSetPoint < 5)
						{
							dac = averagedDAC;
						}
						else if (percentOffsetFromSetPoint < 10)
						{
							dac = averagedDAC + .5;
						}
						else if (percentOffsetFromSetPoint < 20)
						{
							dac = averagedDAC + 1;
						}
						else if (percentOffsetFromSetPoint >= 20 && FlowRateSetpoint >= 60)
						{
							dac = averagedDAC + 2;
						}
						else if (percentOffsetFromSetPoint > 80 && FlowRateSetpoint >= 60)
						{
							dac = averagedDAC + 3;
						}
						else
						{
							dac = averagedDAC + 1;
						}
					}
				}

				//Enqueue this dac so we average them when calculating dac
				_DAC.Enqueue(dac);

				//Set proportional valve dac
				var averagedCalculatedDAC = _DAC.Average();

				// Clamping to 0..255 keeps the byte cast in range; the cast then truncates, so
				// 60.8 becomes 60.
				if (averagedCalculatedDAC > 255)
				{
					averagedCalculatedDAC = 255;
				}

				if (averagedCalculatedDAC < 0)
				{
					averagedCalculatedDAC = 0;
				}

				_CalculatedProportionalValveDAC = (byte)averagedCalculatedDAC;
			}
		}

		/// <summary>
		/// Each queue holds five entries, and FlowRate and the DAC output are averages over their
		/// contents.
		/// </summary>
		private readonly Belrador.Common.Collections.FixedConcurrentQueue<double> _DAC = new FixedConcurrentQueue<double>(5);
		private readonly FixedConcurrentQueue<double> _FlowRateReadingsOver2Seconds = new FixedConcurrentQueue<double>(5);
		private readonly FixedConcurrentQueue<double> _ReservoirPressureReadingsOver2Seconds = new FixedConcurrentQueue<double>(5);

		//our stored event aggregator, subscribe as necessary from within a consumer module
		private readonly IEventAggregator _EventAggregator;

		private void RaiseClearFlowRateDisplay()
		{
			// With no aggregator, nothing is published.
			if (_EventAggregator != null)
			{
				_EventAggregator.GetEvent<ClearFlowRateDisplayEvent>().Publish(new ClearFlowRateDisplayEventArgs(true, null, null));
			}
		}

		private void RaiseEventAggregator()
		{
			if (_EventAggregator == null)
			{
				return;
			}

			byte dac = 0;

			// In static mode the published DAC is StartingDAC, because
			// _CalculatedProportionalValveDAC is never adjusted then.
			if (_IsStaticDAC)
			{
				dac = StartingDAC;
			}
			else
			{
				dac = _CalculatedProportionalValveDAC;
			}

			FlowData data = new FlowData(IsFlowing, dac, FlowRate, FlowRateSetpoint, TotalVolume, VolumeSetpoint);

			_EventAggregator.GetEvent<FlowEvent>().Publish(new FlowChanged(data));
		}

		#endregion Private methods
	}
}
