/*
 * Shows how many times flow-professor power has been reset and when the last reset happened, both
 * read from an FPPowerResetTracker. It also offers a command that enables or disables the reset
 * feature on Core. The tracker's PropertyChanged events for those two values are forwarded under
 * the same names, so bindings refresh without extra state here.
 */
using Norlanex.Infrastructure.Directories;
using Norlanex.Infrastructure.Utils;
using Norlanex.Models.Core;
using Belrador.Logging;
using Belrador.MVVM.Commands;
using Belrador.MVVM.ViewModels.Base;
using Prism.Events;
using System;
using System.ComponentModel;

namespace Norlanex.Modules.Diagnostics.ViewModels
{
	public sealed class FPPowerResetViewModel : BelradorViewModelBase
	{
		private readonly FPPowerResetTracker _FPPowerResetTracker;
		private readonly Core _Core;

		public BelradorCommand ToggleFPPowerResetEnableCommand { get; }

		public Int32 FPPowerResetCount
		{
			get
			{
				return _FPPowerResetTracker.FPPowerResetCount;
			}
		}

		public string LastFPPowerReset
		{
			get
			{
				// A missing timestamp shows as the text Never Reset; otherwise the value's default
				// ToString format is used.
				if (_FPPowerResetTracker.LastFPPowerReset.HasValue == false)
				{
					return "Never Reset";
				}
				else
				{
					return _FPPowerResetTracker.LastFPPowerReset.ToString();
				}
			}
		}

		#region Constructors
		public FPPowerResetViewModel() : base() 
		{
			this._FPPowerResetTracker = new FPPowerResetTracker();
		}
		internal FPPowerResetViewModel(IEventAggregator eventAggregator, Core core) : base(eventAggregator) 
		{
			this._Core = core;
			ToggleFPPowerResetEnableCommand = new BelradorCommand(this.ToggleFPPowerResetEnableCommandExecute);
			this._FPPowerResetTracker = new FPPowerResetTracker(eventAggregator);
			this._FPPowerResetTracker.PropertyChanged += new PropertyChangedEventHandler(this._FPPowerResetTracker_PropertyChanged);
		}
		#endregion Constructors

		private void ToggleFPPowerResetEnableCommandExecute(object obj)
		{
			Boolean value;
			// The parameter is parsed from its string form, so true, "True" or "false" all work.
			// Anything else, including null, leaves the setting unchanged.
			if (Boolean.TryParse(obj?.ToString(), out value))
			{
				if (value)
					this._Core?.EnableFPPowerReset();
				else
					this._Core?.DisableFPPowerReset();
			}
		}

		#region Event Handlers
		private void _FPPowerResetTracker_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			// Only these two names are forwarded; they match this view model's own property names,
			// so no renaming is needed.
			if (e.PropertyName == "FPPowerResetCount")
			{
				this.RaisePropertyChanged(e.PropertyName);
			}
			else if (e.PropertyName == "LastFPPowerReset")
			{
				this.RaisePropertyChanged(e.PropertyName);
			}
		}
		#endregion Event Handlers
	}
}
