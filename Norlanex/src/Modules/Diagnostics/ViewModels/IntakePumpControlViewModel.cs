/*
 * Offers a command that turns the intake pump on or off and a command that puts the pump into or
 * out of diagnostic mode. The pump command is enabled only while a CommunicationViewModel, created
 * here with the test-mode setting, reports the unicard as communicating. Changes to that flag
 * trigger a re-query of the command. Pump state is read and switched through the instrument's
 * IntakePump model, while a separate IntakePumpViewModel is exposed for display.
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
	public sealed class IntakePumpControlViewModel : BelradorViewModelBase
	{
		private readonly CommunicationViewModel _Communication;
		private readonly Infrastructure.Models.IntakePump _IntakePump;
		public BelradorCommand DiagnosticModeToggleCommand { get; private set; }
		public IntakePumpViewModel IntakePump { get; private set; }
		public BelradorCommand PumpToggleCommand { get; private set; }

		#region Constructors
		public IntakePumpControlViewModel() : base() { if (this.IsDesignTime) { } }
		internal IntakePumpControlViewModel(IEventAggregator eventAggregator, Instrument instrument, IConfiguration configuration) : base(eventAggregator)
		{
			this._IntakePump = instrument.IntakePump;
			this.IntakePump = new IntakePumpViewModel(eventAggregator);
			_Communication = new CommunicationViewModel(this.EventAggregator, configuration, Settings.Default.IsTestMode);

			// The commands must exist before the subscription, because the handler calls
			// RaiseCanExecuteChanged on PumpToggleCommand.
			InitializeCommands();
			SubscribeToPropertyChanged();
		}
		#endregion Constructors

		#region Event Subscriptions
		private void SubscribeToPropertyChanged()
		{
			this._Communication.PropertyChanged += new PropertyChangedEventHandler(this._Communication_PropertyChanged);
		}
		#endregion Event Subscriptions

		#region Event Handlers
		private void _Communication_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			// Other communication properties do not affect the pump command, so they are ignored.
			if (e.PropertyName.Equals("IsUnicardCommunicating"))
			{
				this.PumpToggleCommand.RaiseCanExecuteChanged();
			}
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
					_IntakePump.EnableDiagnosticMode();
				else
					_IntakePump.DisableDiagnosticMode();
			}
			catch (Exception ex)
			{
				DebugLog.WriteToLog(Paths.Current.Logs, ex);
			}
		}
		private void InitializeCommands()
		{
			this.PumpToggleCommand = new BelradorCommand(new Action<object>(PumpToggleExecute), new Func<object, bool>(CanExecute));
			// The diagnostic toggle has no can-execute check and works whether or not the unicard
			// is communicating.
			this.DiagnosticModeToggleCommand = new BelradorCommand(new Action<object>(DiagnosticModeToggleExecute));
		}

		private void PumpToggleExecute(object arg)
		{
			// The model's IsOn is read at the time of the call, so repeated runs alternate between
			// on and off.
			if (_IntakePump.IsOn)
			{
				_IntakePump.TurnOff();
			}
			else
			{
				_IntakePump.TurnOn();
			}
		}

		#endregion Functions
	}
}
