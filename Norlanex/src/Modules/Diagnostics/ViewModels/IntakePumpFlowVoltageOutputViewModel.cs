/*
 * Shows a text summary of intake-pump flow and lets a user force the sufficient-pump-flow voltage
 * output high or low, or switch that output in and out of diagnostic mode. The status text
 * combines IntakePumpViewModel.IsOn with the output's IsFlowSufficient and is re-raised whenever
 * either source changes. The high and low commands are enabled only while a
 * CommunicationViewModel, created with the test-mode setting, reports the unicard as
 * communicating. They are re-queried when that flag changes. Subscriptions are made after the
 * commands exist because the communication handler calls into them.
 */
using Norlanex.Infrastructure.Directories;
using Norlanex.Infrastructure.Extensions;
using Norlanex.Infrastructure.ViewModels;
using Norlanex.Models.Instruments;
using Norlanex.Modules.Configuration.Models;
using Belrador.Logging;
using Belrador.MVVM.Commands;
using Belrador.MVVM.ViewModels.Base;
using Prism.Events;
using System;
using System.ComponentModel;
using Norlanex.Properties;

namespace Norlanex.Modules.Diagnostics.ViewModels
{
	public sealed class IntakePumpFlowVoltageOutputViewModel : BelradorViewModelBase
	{
		private readonly CommunicationViewModel _Communication;
		private readonly Infrastructure.Models.SufficientPumpFlowVoltageOutput _SufficientPumpFlowVoltageOutput;
		public BelradorCommand DiagnosticModeToggleCommand { get; private set; }
		public IntakePumpViewModel IntakePump { get; private set; }

		public string PumpFlowStatus 
		{
			get 
			{
				// Pump state is checked first: when the pump is off, flow sufficiency is not
				// consulted. For example, IsOn true with IsFlowSufficient false gives the low-rate
				// message.
				if (!IntakePump.IsOn)
				{
					return "Pump is off";
				}
				else
				{
					if (_SufficientPumpFlowVoltageOutput.IsFlowSufficient)
					{
						return "Pump flow rate is normal";
					}
					else
					{
						return "Pump flow rate is low";
					}
				}
			}
		}

		public BelradorCommand SetPumpFlowVoltageHighCommand { get; private set; }
		public BelradorCommand SetPumpFlowVoltageLowCommand { get; private set; }

		#region Constructors
		public IntakePumpFlowVoltageOutputViewModel() : base() { if (this.IsDesignTime) { } }
		internal IntakePumpFlowVoltageOutputViewModel(IEventAggregator eventAggregator, Instrument instrument, IConfiguration configuration) : base(eventAggregator) 
		{
			this.IntakePump = new IntakePumpViewModel(eventAggregator);
			// The voltage output comes from the instrument, while pump state comes from the
			// IntakePumpViewModel created above.
			this._SufficientPumpFlowVoltageOutput = instrument.SufficientPumpFlowVoltageOutput;
			this._Communication = new CommunicationViewModel(this.EventAggregator, configuration, Settings.Default.IsTestMode);
	
			// Commands are created before subscribing, since _Communication_PropertyChanged calls
			// RaiseCanExecuteChanged on both voltage commands.
			InitializeCommands();
			SubscribeToPropertyChanged();
		}
		#endregion Constructors

		#region Event Subscriptions
		private void SubscribeToPropertyChanged()
		{
			this._Communication.PropertyChanged += new PropertyChangedEventHandler(this._Communication_PropertyChanged);
			this._SufficientPumpFlowVoltageOutput.PropertyChanged += new PropertyChangedEventHandler(this._SufficientPumpFlowVoltageOutput_PropertyChanged);
			this.IntakePump.PropertyChanged += new PropertyChangedEventHandler(this.IntakePump_PropertyChanged);
		}
		#endregion Event Subscriptions

		#region Event Handlers
		private void _Communication_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			if (e.PropertyName.Equals("IsUnicardCommunicating"))
			{
				this.SetPumpFlowVoltageHighCommand.RaiseCanExecuteChanged();
				this.SetPumpFlowVoltageLowCommand.RaiseCanExecuteChanged();
			}
		}
		private void IntakePump_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			if (e.PropertyName == "IsOn")
			{
				// Among the pump's properties, only IsOn affects PumpFlowStatus.
				base.RaisePropertyChanged("PumpFlowStatus");
			}
		}
		private void _SufficientPumpFlowVoltageOutput_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			// Any property change on the output re-raises the status, whether or not
			// IsFlowSufficient was the property that changed.
			this.RaisePropertyChanged("PumpFlowStatus");
		}
		#endregion Event Handlers

		#region Functions
		private bool CanExecute(object arg)
		{
			return this._Communication.IsUnicardCommunicating;
		}
		private void DiagnosticModeToggleExecute(object obj)
		{
			// Null is ignored, since Convert.ToBoolean would read it as false and disable
			// diagnostic mode.
			if (obj == null)
			{
				return;
			}

			try
			{
				if (Convert.ToBoolean(obj) == true)
					_SufficientPumpFlowVoltageOutput.EnableDiagnosticMode();
				else
					_SufficientPumpFlowVoltageOutput.DisableDiagnosticMode();
			}
			catch (Exception ex)
			{
				DebugLog.WriteToLog(Paths.Current.Logs, ex);
			}
		}
		private void InitializeCommands()
		{
			// Both voltage commands share one can-execute check, while the diagnostic toggle below
			// has none.
			this.SetPumpFlowVoltageHighCommand = new BelradorCommand(new Action<object>(SetPumpFlowVoltageHighExecute), new Func<object, bool>(CanExecute));
			this.SetPumpFlowVoltageLowCommand = new BelradorCommand(new Action<object>(SetPumpFlowVoltageLowExecute), new Func<object, bool>(CanExecute));
			this.DiagnosticModeToggleCommand = new BelradorCommand(new Action<object>(DiagnosticModeToggleExecute));
		}
		private void SetPumpFlowVoltageHighExecute(object obj)
		{
			// The high command passes false to SetManualVoltageOutput, while the low command
			// passes true.
			this._SufficientPumpFlowVoltageOutput.SetManualVoltageOutput(false);
		}
		private void SetPumpFlowVoltageLowExecute(object obj)
		{
			this._SufficientPumpFlowVoltageOutput.SetManualVoltageOutput(true);
		}
		#endregion Functions
	}
}
