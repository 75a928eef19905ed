/*
 * Calibrates one FlowProfessor's gain and zero. Live readings (psia, vacuum in inches of mercury,
 * and the instrument's current gain and zero) are copied in at construction and on each pressure
 * update. GainSetpoint and ZeroSetpoint hold the user-edited values, seeded from the stored
 * calibration item, and ApplySetpoints writes them to both the item and the instrument.
 * ValveToggleCommand opens or closes the instrument's valve and is enabled only while the
 * instrument is communicating.
 */
namespace Norlanex.Modules.FPCalibration.ViewModels
{
	using System;
	using System.ComponentModel;
	using System.Windows;

	using Belrador.Common.Extensions.Scientific;
	using Belrador.MVVM.Commands;
	using Belrador.MVVM.ViewModels.Base;
	using Norlanex.Modules.FPCalibration.Models;
	using Norlanex.Models.Instruments;

	using BelradorFP.Modules.Pressure.Models;
	using BelradorFP.Modules.RX63N;

	using Prism.Events;

	/// <summary>
	/// A logic class for Belrador's 1900 Flow Professor Calibration.
	/// </summary>
	public sealed class FPPsiaCalibrationViewModel : BelradorViewModelBase
	{
		#region Fields

		private readonly E1900FlowProfessor _FlowProfessor;

		private readonly FPCalibrationItem _FPCalibrationItem;

		private Int32 _Gain;

		private Int32 _GainSetpoint;

		private double _InHgVacuum;

		private double _Psia;

		private Int32 _Zero;

		private Int32 _ZeroSetpoint;

		#endregion Fields

		#region Constructors

		internal FPPsiaCalibrationViewModel(IEventAggregator eventAggregator, E1900FlowProfessor flowProfessor, FPCalibrationItem fpCalibrationItem)
		{
			_FlowProfessor = flowProfessor;
			_FPCalibrationItem = fpCalibrationItem;

			// The setpoints start from the saved calibration item, not from the instrument's live
			// Gain and Zero read below, so the two can differ until ApplySetpoints runs.
			GainSetpoint = fpCalibrationItem.Gain;
			ZeroSetpoint = fpCalibrationItem.Zero;

			ValveToggleCommand = new BelradorCommand(ValveToggleExecute, ValveToggleCanExecute);

			_FlowProfessor.PropertyChanged += _FlowProfessor_PropertyChanged;
			_FlowProfessor.PressureUpdated += _FlowProfessor_PressureUpdated;

			Psia = _FlowProfessor.Psia;
			// Vacuum is derived from gauge pressure, not absolute pressure, converted from psi to
			// inches of mercury.
			InHgVacuum = _FlowProfessor.Psig.ConvertToInchHgFromPsi();
			Gain = _FlowProfessor.Gain;
			Zero = _FlowProfessor.Zero;
		}

		#endregion Constructors

		#region Properties

		public Int32 Gain
		{
			get { return _Gain; }
			set { SetProperty(ref _Gain, value); }
		}

		public Int32 GainSetpoint
		{
			get { return _GainSetpoint; }
			set { SetProperty(ref _GainSetpoint, value); }
		}

		public double InHgVacuum
		{
			get { return _InHgVacuum; }
			set { SetProperty(ref _InHgVacuum, value); }
		}

		public double Psia
		{
			get { return _Psia; }
			set { SetProperty(ref _Psia, value); }
		}

		public BelradorCommand ValveToggleCommand
		{
			get;
			private set;
		}

		public Int32 Zero
		{
			get { return _Zero; }
			set { SetProperty(ref _Zero, value); }
		}

		public Int32 ZeroSetpoint
		{
			get { return _ZeroSetpoint; }
			set { SetProperty(ref _ZeroSetpoint, value); }
		}

		#endregion Properties

		#region Methods

		internal void ApplySetpoints()
		{
			_FPCalibrationItem.Gain = GainSetpoint;
			_FPCalibrationItem.Zero = ZeroSetpoint;

			_FlowProfessor.Gain = GainSetpoint;
			_FlowProfessor.Zero = ZeroSetpoint;
		}

		private void _FlowProfessor_PressureUpdated(IFPPressureData pressureData)
		{
			Psia = pressureData.Psia;
			InHgVacuum = pressureData.Psig.ConvertToInchHgFromPsi();
			// Gain and Zero are re-read on every pressure sample, so values sent by ApplySetpoints
			// appear in the live fields at the next update.
			Gain = _FlowProfessor.Gain;
			Zero = _FlowProfessor.Zero;
		}

		private void _FlowProfessor_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			if (e.PropertyName == "IsCommunicating")
			{
				if (ValveToggleCommand != null)
				{
					// Without this, a control bound to the command would keep its old enabled
					// state when communication starts or stops.
					ValveToggleCommand.RaiseCanExecuteChanged();
				}
			}
		}

		private bool ValveToggleCanExecute(Object arg)
		{
			return _FlowProfessor.IsCommunicating;
		}

		private void ValveToggleExecute(Object arg)
		{
			if (arg == null)
			{
				return;
			}

			// Convert.ToBoolean accepts a bool or the strings "True" and "False"; an unconvertible
			// string throws.
			Boolean isOn = Convert.ToBoolean(arg);
			if (isOn)
			{
				_FlowProfessor.OpenValve();
			}
			else
			{
				_FlowProfessor.CloseValve();
			}
		}

		#endregion Methods
	}
}
