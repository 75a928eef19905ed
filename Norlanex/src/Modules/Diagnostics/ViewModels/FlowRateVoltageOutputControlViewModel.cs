/*
 * Lets a user put the flow-rate analog outputs into diagnostic mode and drive a chosen setpoint
 * voltage on channel one or two. The setpoints are plain bound values and reach the hardware only
 * when SetCH1FlowRateCommand or SetCH2FlowRateCommand runs. Turning diagnostics off disables the
 * mode and calls Reset, which zeroes both setpoints and resets both channel outputs. Initialize
 * also calls Reset, so the outputs start from a reset state.
 */
using System;
using Belrador.Logging;
using Belrador.MVVM.Commands;
using Belrador.MVVM.Events;
using Belrador.MVVM.ViewModels.Base;
using Norlanex.Infrastructure.Directories;
using Norlanex.Infrastructure.Enums;
using Norlanex.Infrastructure.ViewModels;
using Norlanex.Models.Instruments;
using Prism.Events;

namespace Norlanex.Modules.Diagnostics.ViewModels
{
	public sealed class FlowRateVoltageOutputControlViewModel : BelradorViewModelBase
	{
		/// <summary>
		/// Passed through from the flow-rate voltage output model rather than held here.
		/// </summary>
		public  AnalogOutsViewModel AnalogOuts { get { return _FlowRateVoltageOutput.AnalogOuts; } }
		public FlowRateVoltageOutputControlViewModel() : base() { }
		internal FlowRateVoltageOutputControlViewModel(IEventAggregator eventAggregator, Instrument instrument) : base(eventAggregator)
		{
			_FlowRateVoltageOutput = instrument.FlowRateVoltageOutput;
			Initialize();
		}

		#region RaisedProperties
		private double _CH1FlowRateSetpoint;
		public  double CH1FlowRateSetpoint
		{
			get { return _CH1FlowRateSetpoint; }
			set { SetProperty(ref _CH1FlowRateSetpoint, value); }
		}

			private double _CH2FlowRateSetpoint;
		public  double CH2FlowRateSetpoint
		{
			get { return _CH2FlowRateSetpoint; }
			set { SetProperty(ref _CH2FlowRateSetpoint, value); }
		}
		private bool _IsDiagnosticsEnabled;
		public bool IsDiagnosticsEnabled
		{
			get { return _IsDiagnosticsEnabled; }
			// Set only by the toggle command, mirroring the boolean it was given.
			private set { SetProperty(ref _IsDiagnosticsEnabled, value); }
		}

		#endregion RaisedProperties

		private readonly Infrastructure.Models.FlowRateVoltageOutput _FlowRateVoltageOutput;

		public BelradorCommand EnableDiagnosticToggleCommand { get; private set; }

		public BelradorCommand SetCH1FlowRateCommand { get; private set; }

		public BelradorCommand SetCH2FlowRateCommand { get; private set; }

		#region Functions
		private void EnableDiagnosticToggleExecute(object obj)
		{
			if (obj == null)
			{
				return;
			}

			try
			{
				// Convert.ToBoolean throws on input it cannot convert; the empty catch then
				// swallows the error before the flag or the mode changes.
				bool isEnabled = Convert.ToBoolean(obj);
				this.IsDiagnosticsEnabled = isEnabled;

				if (isEnabled == true)
					_FlowRateVoltageOutput.EnableDiagnosticMode();
				else
				{
					_FlowRateVoltageOutput.DisableDiagnosticMode();
					// Reset runs after disabling, so leftover manual setpoints are cleared from
					// both the bound values and the outputs.
					this.Reset();
				}
			}
			catch { }
		}
		private void Initialize()
		{
			this.EnableDiagnosticToggleCommand = new BelradorCommand(EnableDiagnosticToggleExecute);
			this.SetCH1FlowRateCommand = new BelradorCommand(SetCH1FlowRateExecute);
			this.SetCH2FlowRateCommand = new BelradorCommand(SetCH2FlowRateExecute);
			this.Reset();
		}
		private void Reset()
		{
			this.CH1FlowRateSetpoint = 0;
			this.CH2FlowRateSetpoint = 0;
			_FlowRateVoltageOutput.ResetVoltageOutput(Channel.One);
			_FlowRateVoltageOutput.ResetVoltageOutput(Channel.Two);
		}

		private void SetCH1FlowRateExecute(object obj)
		{
			// Sends whatever value is currently bound, including zero after a Reset; the command
			// parameter is not used.
			this._FlowRateVoltageOutput.SetManualFlowRateVoltage(this.CH1FlowRateSetpoint, Channel.One);
		}

		private void SetCH2FlowRateExecute(object obj)
		{
			this._FlowRateVoltageOutput.SetManualFlowRateVoltage(this.CH2FlowRateSetpoint, Channel.Two);
		}

		#endregion Functions
	}
}
