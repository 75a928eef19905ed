/*
 * Exposes two commands that set the active flag of channel one or channel two on the instrument's
 * channel-active voltage output, plus a BinaryOutsViewModel for the binary outputs. Each command
 * converts its parameter to a boolean and passes it to SetIsChannelActive. A null parameter does
 * nothing. A conversion or output exception is written to the debug log instead of propagating.
 */
using System;
using Belrador.Logging;
using Belrador.MVVM.Commands;
using Belrador.MVVM.Events;
using Belrador.MVVM.ViewModels.Base;
using Norlanex.Infrastructure.Directories;
using Norlanex.Infrastructure.ViewModels;
using Norlanex.Models.Instruments;
using Prism.Events;

namespace Norlanex.Modules.Diagnostics.ViewModels
{
	public sealed class ChannelActiveDiagnosticViewModel : BelradorViewModelBase
	{
		private readonly Infrastructure.Models.ChannelActiveVoltageOutput _ChannelActiveVoltageOutput;
		public BinaryOutsViewModel BinaryOuts { get; private set; }
		public BelradorCommand ToggleCH1ActiveCommand { get; private set; }
		public BelradorCommand ToggleCH2ActiveCommand { get; private set; }

		#region Constructors
		public ChannelActiveDiagnosticViewModel() : base() { }
		internal ChannelActiveDiagnosticViewModel(IEventAggregator eventAggregator, Instrument instrument) : base(eventAggregator)
		{
			this._ChannelActiveVoltageOutput = instrument.ChannelActiveVoltageOutput;
			this.BinaryOuts = new BinaryOutsViewModel(eventAggregator);
			Initialize();
		}
		#endregion Constructors

		void Initialize()
		{
			this.ToggleCH1ActiveCommand = new BelradorCommand(ToggleCH1ActiveExecute);
			this.ToggleCH2ActiveCommand = new BelradorCommand(ToggleCH2ActiveExecute);
		}

		private void ToggleCH1ActiveExecute(object obj)
		{
			// Null is ignored because Convert.ToBoolean would turn it into false and deactivate
			// the channel.
			if (obj == null)
			{
				return;
			}

			try 
			{
                // Convert.ToBoolean accepts values such as "True" or a nonzero number; other
                // values throw and are logged below.
                this._ChannelActiveVoltageOutput.SetIsChannelActive(Infrastructure.Enums.Channel.One, Convert.ToBoolean(obj));
            }
			catch (Exception ex) 
			{
				DebugLog.WriteToLog(Paths.Current.Logs, ex);
			}
		}

		private void ToggleCH2ActiveExecute(object obj)
		{
			if (obj == null)
			{
				return;
			}

			try
			{
                // Same flow as the channel-one handler, but it targets Channel.Two.
                this._ChannelActiveVoltageOutput.SetIsChannelActive(Infrastructure.Enums.Channel.Two, Convert.ToBoolean(obj));
            }
			catch (Exception ex)
			{
				DebugLog.WriteToLog(Paths.Current.Logs, ex);
			}
		}
	}
}
